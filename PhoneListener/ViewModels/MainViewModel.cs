/*
 * Backs the settings screen: it offers the display styles as a list, binds the chosen style for
 * locked and unlocked devices and the calling delay, and writes each change straight into the
 * shared State. The constructor fills these from State, gets the platform service through
 * DependencyService and starts a presenter on it. OnAppearing listens for running-status messages,
 * starts the service if it is stopped and reads State; OnDisappearing writes State and stops
 * listening.
 */
using PhoneListener.Logic;
using PhoneListener.Services;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace PhoneListener.ViewModels
{
    class MainViewModel : BaseViewModel
    {
        #region Fields

        IPhoneCallService phoneCallService;

        int phoneViewIdLocked;
        int phoneViewIdUnlocked;
        int callingDelay;

        bool isServiceRunning;

        #endregion Fields

        #region Constructor

        public MainViewModel()
        {
            PhoneViewInfos = PhoneViewInfo.GetPhoneViewInfos();

            CallingDelay = State.DelayViewWhenCalling;
            // Single throws unless exactly one item matches; the list holds one item for each enum
            // member, so any declared value matches, and the setter writes the same style back
            // into State.
            PhoneViewIdLocked = PhoneViewInfos.Single(i => i.ViewEnum == State.PhoneViewWhenLocked).Id;
            PhoneViewIdUnlocked = PhoneViewInfos.Single(i => i.ViewEnum == State.PhoneViewWhenUnlocked).Id;

            phoneCallService = DependencyService.Get<IPhoneCallService>();
            // The presenter is kept alive only by its subscription to CallStateChanged.
            new PhoneCallsPresenter(phoneCallService);

            RunServiceCommand = new Command(RunService);
            KillServiceCommand = new Command(KillService);
        }

        #endregion Constructor

        #region Overrides

        protected override void OnAppearing()
        {
            // Any sender posting a bool on the "IPhoneCallService" channel updates
            // IsServiceRunning.
            MessagingCenter.Subscribe<object, bool>(this, "IPhoneCallService", (sender, isRunning) =>
            {
                IsServiceRunning = isRunning;
            });

            // Also polled here, so the status is right even if no message arrived while the screen
            // was hidden.
            IsServiceRunning = phoneCallService.IsServiceRunning();

            if (!IsServiceRunning)
            {
                // Opening the screen with the service stopped tries to start it, subject to the
                // permission check in RunService.
                RunService();
            }

            State.Read();
        }

        protected override void OnDisappearing()
        {
            // Settings are saved when the screen goes away.
            State.Write();
            MessagingCenter.Unsubscribe<object, bool>(this, "IPhoneCallService");
        }

        #endregion Overrides

        #region Bindable Properties

        public List<PhoneViewInfo> PhoneViewInfos { get; private set; }

        public string PromptLocked
        { get { return "Gdy zablokowany"; } }

        public string PromptUnlocked
        { get { return "Gdy odblokowany"; } }

        public int PhoneViewIdLocked
        {
            get
            {
                return phoneViewIdLocked;
            }
            set
            {
                phoneViewIdLocked = value;
                // Maps the selected id back to its style through the list; an id with no item
                // makes Single throw.
                State.PhoneViewWhenLocked = PhoneViewInfos.Single(i => i.Id == value).ViewEnum;
                OnPropertyChanged(nameof(PhoneViewIdLocked));
            }
        }

        public int PhoneViewIdUnlocked
        {
            get
            {
                return phoneViewIdUnlocked;
            }
            set
            {
                phoneViewIdUnlocked = value;
                State.PhoneViewWhenUnlocked = PhoneViewInfos.Single(i => i.Id == value).ViewEnum;
                OnPropertyChanged(nameof(PhoneViewIdUnlocked));
            }
        }

        public string PromptCallingDelay => "Opóźnienie widoku gdy dzwoni";

        public int CallingDelay
        {
            get
            {
                return callingDelay;
            }
            set
            {
                callingDelay = value;
                // Stored as the milliseconds the presenter waits before a heads-up notification.
                State.DelayViewWhenCalling = value;
                OnPropertyChanged(nameof(CallingDelay));
            }
        }

        public string RunServiceText => "Uruchom usługę";
        public string KillServiceText => "Zakończ usługę";

        /// <summary>
        /// The setter also sets IsServiceIdle to the opposite value and raises change notices for
        /// both, so the two bindings always agree.
        /// </summary>
        public bool IsServiceRunning
        {
            get
            {
                return isServiceRunning;
            }
            set
            {
                isServiceRunning = value;
                OnPropertyChanged(nameof(IsServiceRunning));

                IsServiceIdle = !isServiceRunning;
                OnPropertyChanged(nameof(IsServiceIdle));
            }
        }

        public bool IsServiceIdle { get; private set; }

        public ICommand RunServiceCommand { get; private set; }
        public ICommand KillServiceCommand { get; private set; }

        #endregion Bindable Properties

        #region Functions

        /// <summary>
        /// Works as a restart: a running service is stopped first, then started again only if
        /// permissions are granted; otherwise a notification asks for them and the service stays
        /// stopped.
        /// </summary>
        private void RunService()
        {
            if (IsServiceRunning)
            {
                KillService();
            }

            if (!phoneCallService.CheckPermissions())
            {
                phoneCallService.SendNotification("Nadanie uprawnień jest wymagane do poprawnego działania usługi");
                return;
            }
            else
            {
                phoneCallService.RunService();
            }
        }

        private void KillService()
        {
            // IsServiceRunning is not changed here; it follows the status messages or the poll in
            // OnAppearing.
            phoneCallService.KillService();
        }

        #endregion Functions
    }
}

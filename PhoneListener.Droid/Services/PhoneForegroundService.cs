/*
 * Runs as an Android service that registers a PhoneCallListener with the TelephonyManager and
 * forwards call-state changes to the shared static PhoneCallService. OnCreate moves the service to
 * the foreground with an ongoing notification, through a notification channel on Android 8.0 and
 * later, but only when PhoneCallService reports its permissions. OnStartCommand creates and
 * registers the listener once per instance and asks to be restarted if killed; OnDestroy
 * deactivates and unregisters it, then sends a closing notification. PhoneCallService has to be
 * set before the service is created, because OnCreate calls it directly.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using PhoneListener.Droid.Tools;

namespace PhoneListener.Droid.Services
{
    [Service]
    public class PhoneForegroundService : Service
    {
        /// <summary>
        /// Static and shared by every instance; OnCreate, OnStartCommand and OnDestroy all read it,
        /// so a null value here makes them fail.
        /// </summary>
        public static PhoneCallService PhoneCallService { get; set; }

        internal const string APP_NAME = "X-mart Contact System Mobile";
        internal const string WELCOME_TEXT = "Uruchomiono usługę";

        internal const string CHANNEL_NAME = "X-mart Contact System";
        internal const string NOTIFICATION_CHANNEL_ID = "com.nortezo.contact.system";
        /// <summary>
        /// The same id is passed to StartForeground on both paths, so either notification is the
        /// one tied to the running service.
        /// </summary>
        internal const int Service_Running_Notification_ID = 936;

        private PhoneCallListener phoneCallListener;

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means clients cannot bind; the service only runs through start
            // commands.
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            // The null check keeps repeated start commands on one instance from registering a
            // second listener.
            if (phoneCallListener == null)
            {
                phoneCallListener = new PhoneCallListener(PhoneCallService);
                phoneCallListener.IsActive = true;

                TelephonyManager tManager = (TelephonyManager)GetSystemService(TelephonyService);
                // The CallState flag subscribes the listener to call-state changes only.
                tManager.Listen(phoneCallListener, PhoneStateListenerFlags.CallState);
            }

            // Sticky asks Android to recreate the service after it is killed; the intent is not
            // read, so a recreated instance with a null intent still registers a fresh listener.
            return StartCommandResult.Sticky;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // When the check fails, no foreground notification is posted, but OnStartCommand still
            // registers the listener.
            if (!PhoneCallService.CheckPermissionsInternal())
                return;


            // Android 8.0 (O) and later need a notification channel before a notification can be
            // posted.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                RegisterForegroundServiceO();
                return;
            }

            RegisterForegroundService();
        }

        public override void OnDestroy()
        {
            // Deactivated and unregistered, so a later start registers the only listener.
            if (phoneCallListener != null)
            {
                phoneCallListener.IsActive = false;
                ((TelephonyManager)GetSystemService(TelephonyService)).Listen(phoneCallListener, PhoneStateListenerFlags.None);
            }

            // Sent whether or not a listener was ever registered.
            PhoneCallService.SendNotificationInternal("Zakończono usługę");

            base.OnDestroy();
        }

        private void RegisterForegroundService()
        {
            var notification = new Notification.Builder(this)
                .SetContentTitle(APP_NAME)
                .SetContentText(WELCOME_TEXT)
                .SetSmallIcon(Resource.Drawable.calling)
                .SetOngoing(true)
                .Build();

            // Enlist this instance of the service as a foreground service
            StartForeground(Service_Running_Notification_ID, notification);
        }

        private void RegisterForegroundServiceO()
        {
            var importance = NotificationImportance.High;
            // Creating a channel that already exists under this id has no effect, so OnCreate can
            // run this on every start.
            var notiChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, CHANNEL_NAME, importance);

            //register channel
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(notiChannel);

            var builder = new Android.Support.V4.App.NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID);

            builder
                .SetOngoing(true)
                .SetContentTitle(APP_NAME)
                .SetContentText(WELCOME_TEXT)
                .SetSmallIcon(Resource.Drawable.calling)
                .SetOngoing(true);
            var notification = builder.Build();

            // Enlist this instance of the service as a foreground service
            StartForeground(Service_Running_Notification_ID, notification);
        }
    }
}

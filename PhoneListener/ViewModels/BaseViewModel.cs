/*
 * A base for view models that raises PropertyChanged for a named property, exposes the static
 * State shared with the presenter, and wraps the virtual OnAppearing and OnDisappearing hooks in
 * commands that bindings or the page can execute. The hooks do nothing here, so a subclass gets
 * lifecycle work only by overriding them.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace PhoneListener.ViewModels
{
    abstract class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The one settings object that the view models and the presenter share.
        /// </summary>
        public static PhoneAppState State { get; } = new PhoneAppState();

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand OnAppearingCommand { get; private set; }
        public ICommand OnDisappearingCommand { get; private set; }

        protected BaseViewModel()
        {
            OnAppearingCommand = new Command(OnAppearing);
            OnDisappearingCommand = new Command(OnDisappearing);
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the event is null, so the ?. skips the call instead of throwing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Page that takes a new MainViewModel as its binding context when built, and passes its appearing
 * and disappearing events on through VmOnAppearing and VmOnDisappearing once the base handlers
 * have run.
 */
using PhoneListener.ViewModels;
using Xamarin.Forms;

namespace PhoneListener.Views
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            BindingContext = new MainViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.VmOnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.VmOnDisappearing();
        }
    }
}

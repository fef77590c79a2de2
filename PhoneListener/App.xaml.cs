using PhoneListener.ViewModels;
using PhoneListener.Views;
using Xamarin.Forms;

namespace PhoneListener
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // The main view model copies the settings in its constructor, so the saved ones are read first.
            BaseViewModel.State.Read();
            MainPage = new MainPage();
        }
    }
}

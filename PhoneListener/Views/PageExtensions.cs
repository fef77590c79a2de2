/*
 * Forwards a page's appearing and disappearing to commands on its bound view model. Each method
 * skips a null BindingContext and runs the command only when CanExecute allows it.
 */
using Xamarin.Forms;

namespace PhoneListener.Views
{
    static class PageExtensions
    {
        public static void VmOnAppearing(this Page page)
        {
            // A non-null context of any other type makes this cast throw.
            ViewModels.BaseViewModel viewModel = (ViewModels.BaseViewModel)page.BindingContext;
            if (viewModel != null)
            {
                if (viewModel.OnAppearingCommand.CanExecute(null))
                    viewModel.OnAppearingCommand.Execute(null);
            }

        }
        public static void VmOnDisappearing(this Page page)
        {
            ViewModels.BaseViewModel viewModel = (ViewModels.BaseViewModel)page.BindingContext;
            if (viewModel != null)
            {
                if (viewModel.OnDisappearingCommand.CanExecute(null))
                    viewModel.OnDisappearingCommand.Execute(null);
            }

        }
    }
}

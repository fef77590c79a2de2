using Android.App;
using Android.OS;
using PhoneListener.Droid.Services;
using Xamarin.Forms;

namespace PhoneListener.Droid
{
    [Activity(MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The running activity, which the service and the message tools use as their context.
        /// </summary>
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            DependencyService.Register<PhoneCallService>();
            LoadApplication(new App());
        }
    }
}

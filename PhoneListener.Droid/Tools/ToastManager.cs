/*
 * Shows a styled toast with MainActivity.Instance as context and can repeat it every 2000 ms until
 * stopped. ShowToast stores the message, shows it once and, when infinite is true, starts a lazily
 * created timer whose handler shows the stored message again; otherwise it stops any running
 * timer. ForcedStop halts repetition without hiding a toast already on screen.
 */
using Android.Views;
using Android.Widget;
using System.Timers;
using Android.Graphics;
using Android.OS;
using Java.Lang;
using Android.Runtime;
using Xamarin.Forms.Internals;

namespace PhoneListener.Droid.Tools
{
    static class ToastManager
    {
        /// <summary>
        /// Created once and reused, so the Elapsed handler is attached only once.
        /// </summary>
        private static Timer timer;
        private static string toastMessage;


        public static void ShowToast(string message, bool infinite)
        {
            if (timer != null)
                timer.Stop();

            toastMessage = message;
            MakeToast(toastMessage);

            if (infinite)
            {
                if (timer == null)
                {
                    timer = new Timer(2000);
                    timer.Elapsed += Timer_Elapsed;
                }

                timer.Start();
                return;
            }

            ForcedStop();
            return;
        }

        private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            MakeToast(toastMessage);
        }

        public static void ForcedStop()
        {
            if (timer != null)
                timer.Stop();
        }

        private static void MakeToast(string text, bool IsLengthShort = true)
        {
            // The timer fires on a thread-pool thread, so the toast is built and shown through a
            // Handler on the main looper, where Toast can run.
            Handler handler = new Handler(Looper.MainLooper);
            handler.Post(new Java.Lang.Runnable(() =>
            {
                ToastLength length = IsLengthShort ? ToastLength.Short : ToastLength.Long;

                MainActivity mainActivity = MainActivity.Instance;
                Toast toast = Toast.MakeText(mainActivity, text, length);

                View view = toast.View;
                // Tints the toast background black; the white 25 sp text below keeps it readable.
                view.Background.SetColorFilter(Color.Black, PorterDuff.Mode.SrcIn);
                toast.SetGravity(GravityFlags.CenterHorizontal, 0, 0);

                ViewGroup group = (ViewGroup)toast.View;
                // Styling applies only when the first child is a TextView; otherwise the text
                // keeps its default look.
                if (group.ChildCount > 0 && group.GetChildAt(0) is TextView)
                {
                    var textView = group.GetChildAt(0) as TextView;
                    textView.SetTextSize(Android.Util.ComplexUnitType.Sp, 25);
                    textView.SetTextColor(Color.White);
                }

                toast.Show();
            }));
        }
    }
}

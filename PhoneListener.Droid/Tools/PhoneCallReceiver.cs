/*
 * Declares a broadcast receiver for phone-state and new-outgoing-call broadcasts at priority 1000,
 * which reads the call state and, while ringing, the incoming number from the intent extras.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using Xamarin.Forms.Internals;

namespace PhoneListener.Droid.Tools
{
    [BroadcastReceiver]
    [IntentFilter(new[] { "android.intent.action.PHONE_STATE", "android.intent.action.NEW_OUTGOING_CALL" }, Priority = 1000)]
    public class PhoneCallReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Broadcasts without extras are skipped, since both the state and the number come from
            // them.
            if (intent.Extras != null)
            {
                bool outgoing = intent.Action.Equals("android.intent.action.NEW_OUTGOING_CALL");

                var state = intent.GetStringExtra("state");

                // Compared with TelephonyManager's ringing, off-hook and idle state strings.
                if (state == TelephonyManager.ExtraStateRinging)
                {
                    string number = intent.GetStringExtra("incoming_number");

                    // A missing or empty number ends handling early.
                    if (string.IsNullOrEmpty(number))
                    {
                        number = string.Empty;
                        return;
                    }
                }
                else if (state == TelephonyManager.ExtraStateOffhook)
                {
                }
                else if (state == TelephonyManager.ExtraStateIdle)
                {
                }
            }
        }
    }
}

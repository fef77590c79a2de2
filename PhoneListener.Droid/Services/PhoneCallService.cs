/*
 * Android side of the phone-call service interface: it starts and stops a foreground service that
 * watches call state, checks the telephony permission each Android version needs, reports whether
 * the device is locked, and shows toasts and notifications. RunService stores this instance on
 * PhoneForegroundService before starting it, so code holding that reference can call
 * FireCallStateChanged, which raises CallStateChanged for subscribers. Starting and stopping each
 * send the new running flag through MessagingCenter under the "IPhoneCallService" key. Every
 * instance method takes its context from MainActivity.Instance, so that activity must exist before
 * they are called.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using PhoneListener.Droid.Services;
using PhoneListener.Services;
using PhoneListener.Droid.Tools;
using System;
using Xamarin.Forms;
using static Android.Provider.Settings;
namespace PhoneListener.Droid.Services
{


    public class PhoneCallService : IPhoneCallService
    {
        public void RunService()
        {

            // The static back-reference is set before the start request, so it is already in place
            // by the time the service runs.
            PhoneForegroundService.PhoneCallService = this;

            var context = MainActivity.Instance;
            var startServiceIntent = new Intent(context, typeof(PhoneForegroundService));

            startServiceIntent.SetAction("phoneListener.action.START_SERVICE");
            // From Android 8.0 (O), StartForegroundService is the call for starting a service that
            // will run in the foreground. Older versions use plain StartService.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                context.StartForegroundService(startServiceIntent);
            }
            else
            {
                context.StartService(startServiceIntent);
            }
            // This message is sent right after the start request, not once the service is
            // confirmed to be running, so subscribers see true even if the start later fails.
            MessagingCenter.Send<Object, bool>(this, "IPhoneCallService", true);
        }

        public void KillService()
        {
            var context = MainActivity.Instance;
            var stopServiceIntent = new Intent(context, typeof(PhoneForegroundService));

            // Stopping matches the service by class only, so this intent needs no action. The
            // false message that follows does not wait for the service to finish stopping.
            context.StopService(stopServiceIntent);
            MessagingCenter.Send<Object, bool>(this, "IPhoneCallService", false);
        }

        public bool IsServiceRunning()
        {
            return IsServiceRunning(typeof(PhoneForegroundService));
        }
        public event EventHandler<CallStateEventArgs> CallStateChanged;

        internal void FireCallStateChanged(CallStateType callStateType, string number)
        {
            // The null-conditional invoke means a state change with no subscribers is simply
            // dropped.
            CallStateChanged?.Invoke(this, new CallStateEventArgs(callStateType, number));
        }

        bool IsServiceRunning(Type cls)
        {
            var manager = ActivityManager.FromContext(MainActivity.Instance);

            // Passing int.MaxValue keeps the list from being cut short. Each entry's class name is
            // compared with the Java canonical name of the given type, and the method returns
            // false when nothing matches.
            foreach (var service in manager.GetRunningServices(int.MaxValue))
            {
                if (service.Service.ClassName.Equals(Java.Lang.Class.FromType(cls).CanonicalName))
                {
                    return true;
                }
            }
            return false;
        }

        static bool GuardPermission(string permission)
        {
            // The method returns true only if the permission is already granted.
            var result = ContextCompat.CheckSelfPermission(MainActivity.Instance, permission);
            if (result != Permission.Granted)
            {

                // The request runs asynchronously with request code 1, so the method returns false
                // at once. Callers still see false even if the user grants the permission
                // afterwards, and must check again later.
                ActivityCompat.RequestPermissions(MainActivity.Instance, new[] { permission }, 1);
                return false;
            }
            return true;
        }

        public bool CheckPermissions()
        {
            return CheckPermissionsInternal();
        }

        public void SendNotification(String messageBody)
        {
            SendNotificationInternal(messageBody);
        }

        internal static bool CheckPermissionsInternal()
        {
            // Runtime permission checks only exist from Android 6.0 (M), so older versions always
            // pass. Each version range checks exactly one permission: call log from 9.0 (P), phone
            // state from 6.0 to 8.1.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return true;
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                return GuardPermission(Android.Manifest.Permission.ReadCallLog);
            }

            return GuardPermission(Android.Manifest.Permission.ReadPhoneState);
        }

        public void ShowToast(string message, bool isInfinite)
        {
            Droid.Tools.ToastManager.ShowToast(message, isInfinite);
        }

        public void ShowNotification(string message, bool isInfinite, bool isHeadups)
        {
            Droid.Tools.NotificationsManager.Show(message, isInfinite, isHeadups);
        }

        public void ForceStopMessages()
        {
            Droid.Tools.ToastManager.ForcedStop();
            Droid.Tools.NotificationsManager.ForcedStop();
        }

        public bool IsDeviceLocked()
        {
            return IsDeviceLocked(MainActivity.Instance);
        }

        internal static bool IsDeviceLocked(Context context)
        {
            bool isLocked = false;

            // First we check the locked state
            var keyguardManager = (KeyguardManager)context.GetSystemService(Context.KeyguardService);
            // True while the lock screen is showing.
            bool inKeyguardRestrictedInputMode = keyguardManager.IsKeyguardLocked;

            if (inKeyguardRestrictedInputMode)
            {
                isLocked = true;
            }
            else
            {
                // If password is not set in the settings, the inKeyguardRestrictedInputMode returns false,
                // so we need to recheck for this using the Power Manager object.
                var powerManager = (PowerManager)context.GetSystemService(Context.PowerService);

                // Without a secure lock the keyguard can report unlocked, so a screen that is off
                // or not interactive is also treated as locked. IsScreenOn is used before API 20
                // and IsInteractive from then on.
                if (Build.VERSION.SdkInt < BuildVersionCodes.KitkatWatch)
                {
                    isLocked = !powerManager.IsScreenOn;
                }
                else
                {
                    isLocked = !powerManager.IsInteractive;
                }
            }

            return isLocked;
        }

        internal static void SendNotificationInternal(String messageBody)
        {
            var activity = MainActivity.Instance;
            var activityFlags = ActivityFlags.NewTask;

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                var intent = new Intent(activity, typeof(MainActivity));
                intent.AddFlags(activityFlags);
                // OneShot lets the tap intent fire only once. With no channels before 8.0, Max
                // priority is what controls how prominently the notification is shown.
                PendingIntent pendingIntent = PendingIntent.GetActivity(activity, 0, intent, PendingIntentFlags.OneShot);

                var xNotificationBuilder = new Notification.Builder(activity)
                          .SetContentTitle("X-mart Contact System Mobile")
                          .SetSmallIcon(Resource.Drawable.CallLog)
                          .SetContentText(messageBody)
                          .SetAutoCancel(true)
                          .SetPriority((int)NotificationPriority.Max)
                          .SetContentIntent(pendingIntent);

                var notificationManager = NotificationManager.FromContext(activity);
                // Both branches post with notification id 0, so each new message replaces the
                // previous one instead of stacking.
                notificationManager.Notify(0, xNotificationBuilder.Build());
            }
            else
            {
                var intent = new Intent(activity, typeof(MainActivity));
                intent.AddFlags(activityFlags);

                // CancelCurrent discards any earlier pending intent with request code 0, so only
                // the latest notification's tap intent stays valid.
                var pendingIntent = PendingIntent.GetActivity(activity, 0, intent, PendingIntentFlags.CancelCurrent);

                var notificationChannelId = "com.nortezo.contact.system";

                var notificationBuilder = new Notification.Builder(activity, notificationChannelId)
                        .SetContentTitle("X-mart Contact System Mobile")
                        .SetSmallIcon(Resource.Drawable.icon)
                        .SetContentText(messageBody)
                        .SetAutoCancel(true)
                        .SetLargeIcon(BitmapFactory.DecodeResource(activity.Resources, Resource.Drawable.icon))
                        .SetOngoing(false)
                        .SetContentIntent(pendingIntent);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    var notificationChannel = new NotificationChannel
                    (notificationChannelId, "X-mart Contact System Mobile", NotificationImportance.Max)
                    {
                        Description = "Contact System Channel"
                    };
                    var notificationManager = NotificationManager.FromContext(activity);
                    // Creating a channel that already exists leaves its importance unchanged, so
                    // repeating this on every call is harmless.
                    notificationManager.CreateNotificationChannel(notificationChannel);
                    notificationManager.Notify(0, notificationBuilder.Build());
                }
            }
        }
    }
}

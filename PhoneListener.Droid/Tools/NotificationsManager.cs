/*
 * Shows one app notification, always posted with the same tag and id so each post replaces the
 * last, and can keep a heads-up notification recurring. Show stores the message and kind in static
 * fields, posts it at once and, for an infinite heads-up, starts a 2000 ms timer whose handler
 * cancels and re-posts it; every other call stops the timer. ShowNotification builds against
 * MainActivity.Instance, using a priority-based builder before Android 8.0 and separate heads-up
 * and silent channels afterwards. Dismiss cancels by the same tag and id, while ForcedStop only
 * halts the timer and leaves a shown notification in place.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using System;
using System.Timers;

namespace PhoneListener.Droid.Tools
{
    static class NotificationsManager
    {
        /// <summary>
        /// Together with the fixed tag, this id identifies the single notification that Show, the
        /// timer and Dismiss all act on.
        /// </summary>
        private static int notificationId = 4321;
        /// <summary>
        /// Milliseconds; used as the timer interval, the delayed dismiss before 8.0 and the timeout
        /// of 8.0+ heads-up notifications.
        /// </summary>
        private static int timeout = 2000;
        /// <summary>
        /// Created on the first infinite heads-up call and reused, so the Elapsed handler is
        /// attached only once.
        /// </summary>
        private static Timer timer;
        /// <summary>
        /// The last values passed to Show, read again by the timer handler to repeat the same
        /// notification.
        /// </summary>
        private static string notificationMessage;
        private static bool isHeadupsNotification;

        private const string NOTIFICATION_CHANNEL_ID_HEADS = "com.nortezo.contact.system.heads";
        private const string CHANNEL_NAME_HEADS = "X-mart Contact System HeadUps";

        private const string NOTIFICATION_CHANNEL_ID_SILENT = "com.nortezo.contact.system.silent";
        private const string CHANNEL_NAME_SILENT = "X-mart Contact System Silent";

        public static void Show(string message, bool infinite, bool isHeadups)
        {
            // Halts repetition from an earlier call before the stored message and kind are
            // replaced.
            if (timer != null)
                timer.Stop();

            notificationMessage = message;
            isHeadupsNotification = isHeadups;

            ShowNotification(notificationMessage, isHeadupsNotification);

            // Repeating needs both flags: Show("x", true, false) posts once and falls through to
            // ForcedStop.
            if (infinite && isHeadups)
            {
                if (timer == null)
                {
                    timer = new Timer(timeout);
                    timer.Elapsed += Timer_Elapsed;
                }

                timer.Start();
                return;
            }

            ForcedStop();
            return;
        }

        public static void ForcedStop()
        {
            if (timer != null)
                timer.Stop();
        }

        /// <summary>
        /// Runs on a thread-pool thread every 2000 ms; the old notification is cancelled before the
        /// stored message and kind are posted again.
        /// </summary>
        private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dismiss();
            ShowNotification(notificationMessage, isHeadupsNotification);
        }

        private static void ShowNotification(string messageBody, bool headUps)
        {
            // MainActivity.Instance must be set, as it is the context for the intent, the builder
            // and the manager.
            MainActivity mainActivity = MainActivity.Instance;

            const ActivityFlags notificationIntentFlags = ActivityFlags.NewTask;

            var channelId = headUps ? NOTIFICATION_CHANNEL_ID_HEADS : NOTIFICATION_CHANNEL_ID_SILENT;
            var channelName = headUps ? CHANNEL_NAME_HEADS : CHANNEL_NAME_SILENT;
            // Max for the heads-up channel, Default for the silent one; the value is only used on
            // the 8.0+ path.
            var channelImportance = headUps ? NotificationImportance.Max : NotificationImportance.Default;

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                var notificationIntent = new Intent(mainActivity, typeof(MainActivity));
                notificationIntent.AddFlags(notificationIntentFlags);

                // A OneShot pending intent can be sent only once, so the notification opens
                // MainActivity at most once.
                var contentIntent = PendingIntent.GetActivity(mainActivity, 0, notificationIntent, PendingIntentFlags.OneShot);
                var builder = new Notification.Builder(mainActivity)
                    .SetContentTitle("X-mart Contact System Mobile")
                    .SetSmallIcon(Resource.Drawable.calling)
                    .SetContentText(messageBody)
                    .SetAutoCancel(true)
                    .SetPriority((int)(headUps ? NotificationPriority.Max : NotificationPriority.Default))
                    .SetCategory(Notification.CategoryCall)
                    .SetContentIntent(contentIntent);

                // Before 8.0 there is no SetTimeoutAfter, so a heads-up is removed by a delayed
                // Dismiss after 2000 ms; with repetition the timer then posts it again.
                if (headUps)
                {
                    // The repeat runs on the timer's thread, which has no looper, so the Handler
                    // is bound to the main looper.
                    var handler = new Handler(Looper.MainLooper);
                    handler.PostDelayed(Dismiss, timeout);
                }

                var notificationManager = NotificationManager.FromContext(mainActivity);
                notificationManager.Notify("X-mart Contact System Mobile", notificationId, builder.Build());
            }
            else
            {
                var notificationIntent = new Intent(mainActivity, typeof(MainActivity));
                notificationIntent.AddFlags(notificationIntentFlags);

                // CancelCurrent drops any earlier pending intent with request code 0 before
                // creating the new one.
                var contentIntent = PendingIntent.GetActivity(mainActivity, 0, notificationIntent, PendingIntentFlags.CancelCurrent);
                var builder = new Notification.Builder(mainActivity, channelId)
                    .SetContentTitle("X-mart Contact System Mobile")
                    .SetSmallIcon(Resource.Drawable.UnknownCallsIcon)
                    .SetContentText(messageBody)
                    .SetAutoCancel(true)
                    .SetLargeIcon(BitmapFactory.DecodeResource(mainActivity.Resources, Resource.Drawable.UnknownCallsIcon))
                    .SetOngoing(false)
                    .SetCategory(Notification.CategoryCall)
                    .SetContentIntent(contentIntent);

                // channelImportance is Max exactly when headUps is true, so every 8.0+ heads-up
                // notification times out after 2000 ms.
                if (headUps && channelImportance == NotificationImportance.Max)
                    builder.SetTimeoutAfter(timeout);

                // The channel is rebuilt on every post, but once a channel id exists Android keeps
                // its importance and sound, so changes here reach only channels not yet created.
                var notificationChannel = new NotificationChannel(channelId, channelName, channelImportance);
                notificationChannel.Description = "X-mart Contact System Mobile";

                var uri = Android.Net.Uri.Parse(string.Format("{0}://{1}/{2}", ContentResolver.SchemeAndroidResource, mainActivity.PackageName, Resource.Raw.connect));
                // Marks the channel sound as a notification ringtone of sonification type.
                var audioAttributes = new AudioAttributes.Builder().SetContentType(AudioContentType.Sonification).SetUsage(AudioUsageKind.NotificationRingtone).Build();
                notificationChannel.SetSound(uri, audioAttributes);
                var notificationManager = NotificationManager.FromContext(mainActivity);
                notificationManager.CreateNotificationChannel(notificationChannel);

                // Posted with a tag, and Dismiss cancels by the same tag and id, as on the pre-8.0
                // path.
                notificationManager.Notify("X-mart Contact System Mobile", notificationId, builder.Build());
            }
        }

        /// <summary>
        /// Cancels by the same tag and id used in Notify; the timer handler and the delayed handler
        /// before 8.0 both call it.
        /// </summary>
        public static void Dismiss()
        {
            MainActivity mainActivity = MainActivity.Instance;

            var notificationManager = NotificationManager.FromContext(mainActivity);
            notificationManager.Cancel("X-mart Contact System Mobile", notificationId);
        }
    }
}

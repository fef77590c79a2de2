// Stand-in for the Android platform: the Android.App, Android.Support.V4 and Android.Manifest members that
// PhoneListener.Droid calls. Notifications print as "NOTIFY tag=<tag> id=<id> channel=<id> <importance> <title>: <text>"
// and, once cancelled while shown, as "REMOVED tag=<tag> id=<id>"; "-" stands for no tag or channel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadCallLog = "android.permission.READ_CALL_LOG";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public int Priority { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public enum StartCommandResult
    {
        Sticky = 1,
    }

    [Flags]
    public enum StartCommandFlags
    {
    }

    public abstract class Service : Context
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// This stub only prints a line, whereas Android posts the notification and runs the
        /// service in the foreground.
        /// </summary>
        public void StartForeground(int id, Notification notification) => Phone.Print("FOREGROUND " + id + " " + notification);
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
        Max = 5,
    }

    public enum NotificationPriority
    {
        Default = 0,
        Max = 2,
    }

    public class Notification
    {
        public const string CategoryCall = "call";

        internal string ChannelId, Title, Text;
        internal int Priority;
        internal long TimeoutAfter;

        public override string ToString() => Title + ": " + Text;

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                notification.Priority = priority;
                return this;
            }

            /// <summary>
            /// The system removes the notification this long after it is posted, unless it is posted again first.
            /// </summary>
            public Builder SetTimeoutAfter(long durationMs)
            {
                notification.TimeoutAfter = durationMs;
                return this;
            }

            /// <summary>
            /// These setters record nothing in this stub, whereas Android's builder keeps the
            /// icons, the ongoing and auto-cancel flags, the category and the tap intent on the
            /// notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetCategory(string category) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;

            public Notification Build() => notification;
        }
    }

    public class NotificationChannel
    {
        /// <summary>
        /// The name is dropped in this stub; Android keeps it as the name the user sees for the
        /// channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Importance = importance;
        }

        public string Id { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }

        /// <summary>
        /// The sound is dropped in this stub; on Android it becomes the channel's sound.
        /// </summary>
        public void SetSound(Net.Uri sound, Media.AudioAttributes audioAttributes)
        {
        }
    }

    public class NotificationManager
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        readonly Dictionary<(string Tag, int Id), Notification> shown = new Dictionary<(string, int), Notification>();

        public static NotificationManager FromContext(Context context) => Phone.Notifications;

        /// <summary>
        /// A channel that exists already keeps the settings that it was created with.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (shown)
                channels.TryAdd(channel.Id, channel);
        }

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Notify(string tag, int id, Notification notification)
        {
            lock (shown)
            {
                shown[(tag, id)] = notification;
                Phone.Print($"NOTIFY tag={tag ?? "-"} id={id} channel={notification.ChannelId ?? "-"} {Importance(notification)} {notification}");
            }
            if (notification.TimeoutAfter > 0)
                Task.Delay(TimeSpan.FromMilliseconds(notification.TimeoutAfter)).ContinueWith(_ => Remove(tag, id, notification));
        }

        public void Cancel(string tag, int id) => Remove(tag, id, null);

        void Remove(string tag, int id, Notification only)
        {
            lock (shown)
            {
                if (shown.TryGetValue((tag, id), out var notification) && (only == null || only == notification))
                {
                    shown.Remove((tag, id));
                    Phone.Print($"REMOVED tag={tag ?? "-"} id={id}");
                }
            }
        }

        /// <summary>
        /// A channel gives the importance; without one (below Android 8.0) a positive priority makes it High.
        /// </summary>
        NotificationImportance Importance(Notification notification) =>
            notification.ChannelId != null && channels.TryGetValue(notification.ChannelId, out var channel) ? channel.Importance
            : notification.Priority > 0 ? NotificationImportance.High : NotificationImportance.Default;
    }

    [Flags]
    public enum PendingIntentFlags
    {
        CancelCurrent = 268435456,
        OneShot = 1073741824,
    }

    public sealed class PendingIntent
    {
        PendingIntent()
        {
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    public class KeyguardManager
    {
        public bool IsKeyguardLocked => Phone.Locked;
    }

    public class ActivityManager
    {
        public static ActivityManager FromContext(Context context) => new ActivityManager();

        public IList<RunningServiceInfo> GetRunningServices(int maxNum) =>
            Phone.Services.Keys.Take(maxNum).Select(type => new RunningServiceInfo { Service = new ComponentName(type) }).ToList();

        public class RunningServiceInfo
        {
            public ComponentName Service;
        }
    }
}

namespace Android.Support.V4.App
{
    public static class NotificationCompat
    {
        public class Builder : global::Android.App.Notification.Builder
        {
            public Builder(Context context, string channelId) : base(context, channelId)
            {
            }
        }
    }

    public static class ActivityCompat
    {
        /// <summary>
        /// The request code is ignored and no result reaches the activity in this stub, whereas
        /// Android reports the user's answer through OnRequestPermissionsResult.
        /// </summary>
        public static void RequestPermissions(global::Android.App.Activity activity, string[] permissions, int requestCode)
        {
            foreach (var permission in permissions)
                Phone.Ask(permission);
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Phone.HasPermission(permission) ? Permission.Granted : Permission.Denied;
    }
}

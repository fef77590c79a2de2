// Stand-in for the Android platform: the Android.Content, Android.Telephony, Android.Net, Android.Media and
// Android.Provider members that PhoneListener.Droid calls.
using System;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Telephony;

namespace Android.Content
{
    public class Context
    {
        public const string KeyguardService = "keyguard";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";

        public string PackageName => Phone.PackageName;
        public Resources Resources { get; } = new Resources();

        public object GetSystemService(string name) => name switch
        {
            KeyguardService => new KeyguardManager(),
            NotificationService => Phone.Notifications,
            PowerService => new PowerManager(),
            TelephonyService => new TelephonyManager(),
            _ => null,
        };

        public ComponentName StartService(Intent service)
        {
            Phone.StartService(service);
            return new ComponentName(service.Component);
        }

        public ComponentName StartForegroundService(Intent service) => StartService(service);

        public bool StopService(Intent service)
        {
            Phone.StopService(service);
            return Phone.Services.ContainsKey(service.Component);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        internal Intent(string action)
        {
            Action = action;
            Extras = new Bundle();
        }

        internal Type Component { get; }
        public string Action { get; private set; }
        public Bundle Extras { get; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// The flags are dropped in this stub; Android keeps them on the intent.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        public string GetStringExtra(string name) => Extras != null && Extras.Values.TryGetValue(name, out var value) ? value : null;
    }

    public class ComponentName
    {
        internal ComponentName(Type type)
        {
            ClassName = Java.Lang.Class.FromType(type).CanonicalName;
        }

        public string ClassName { get; }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    public static class ContentResolver
    {
        public const string SchemeAndroidResource = "android.resource";
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
    }
}

namespace Android.Telephony
{
    public enum CallState
    {
        Idle = 0,
        Ringing = 1,
        Offhook = 2,
    }

    [Flags]
    public enum PhoneStateListenerFlags
    {
        None = 0,
        CallState = 32,
    }

    public class PhoneStateListener
    {
        public virtual void OnCallStateChanged(CallState state, string phoneNumber)
        {
        }
    }

    public class TelephonyManager
    {
        public const string ExtraStateIdle = "IDLE";
        public const string ExtraStateOffhook = "OFFHOOK";
        public const string ExtraStateRinging = "RINGING";

        public void Listen(PhoneStateListener listener, PhoneStateListenerFlags events)
        {
            Phone.Listeners.Remove(listener);
            if (events.HasFlag(PhoneStateListenerFlags.CallState))
                Phone.Listeners.Add(listener);
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }
}

namespace Android.Media
{
    public enum AudioContentType
    {
        Sonification = 4,
    }

    public enum AudioUsageKind
    {
        NotificationRingtone = 6,
    }

    public class AudioAttributes
    {
        public class Builder
        {
            /// <summary>
            /// These setters record nothing in this stub, unlike Android's builder, which stores
            /// the content type and usage on the attributes it builds.
            /// </summary>
            public Builder SetContentType(AudioContentType contentType) => this;
            public Builder SetUsage(AudioUsageKind usage) => this;
            public AudioAttributes Build() => new AudioAttributes();
        }
    }
}

namespace Android.Provider
{
    public class Settings
    {
    }
}

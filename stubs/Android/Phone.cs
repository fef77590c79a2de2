// Stand-in for the Android system that runs the app on the stand-in phone (stubs/Phone drives it): the state that
// Android keeps for the app (SDK level, permissions, lock, running services, call-state listeners) and the lines
// that show the user what a phone would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;

namespace Android
{
    internal static class Phone
    {
        const string PhoneStateAction = "android.intent.action.PHONE_STATE";

        static readonly object output = new object();
        static readonly Context applicationContext = new Context();
        static readonly List<string> asked = new List<string>();
        static readonly HashSet<string> declared = new HashSet<string>();
        static readonly HashSet<string> granted = new HashSet<string>();
        static Assembly app;
        static int startId;

        internal static int Sdk = 29;
        internal static bool Locked;
        internal static string PackageName;
        internal static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        internal static readonly List<PhoneStateListener> Listeners = new List<PhoneStateListener>();
        internal static readonly NotificationManager Notifications = new NotificationManager();

        /// <summary>
        /// One line a thing the user sees or is asked; new lines inside a text print as " / ".
        /// </summary>
        internal static void Print(string line)
        {
            lock (output)
                Console.WriteLine(line.Replace("\r", "").Replace("\n", " / "));
        }

        /// <summary>
        /// Installs the app: its package name and permissions come from its manifest. The calling thread becomes
        /// the main thread.
        /// </summary>
        internal static void Install(Assembly assembly, string manifestPath)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(manifestPath).Root;
            app = assembly;
            PackageName = (string)manifest.Attribute("package");
            declared.UnionWith(manifest.Elements("uses-permission").Select(p => (string)p.Attribute(android + "name")));
            Looper.PrepareMainLooper();
        }

        /// <summary>
        /// Starts the launcher activity, as a tap on the app's icon does.
        /// </summary>
        internal static void Open()
        {
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            ((Activity)Activator.CreateInstance(launcher)).PerformCreate(null);
        }

        /// <summary>
        /// Below Android 6.0 every declared permission is granted at install; from it on, the user grants each.
        /// </summary>
        internal static bool HasPermission(string permission) =>
            declared.Contains(permission) && (Sdk < 23 || granted.Contains(permission));

        /// <summary>
        /// A permission that the manifest doesn't declare is refused without asking the user.
        /// </summary>
        internal static void Ask(string permission)
        {
            if (HasPermission(permission) || !declared.Contains(permission) || asked.Contains(permission))
                return;
            asked.Add(permission);
            Print("PERMISSION ASKED " + permission);
        }

        internal static void Answer(bool grant)
        {
            if (grant)
                granted.UnionWith(asked);
            asked.Clear();
        }

        internal static void StartService(Intent intent) => Looper.MainLooper.Enqueue(() =>
        {
            if (!Services.TryGetValue(intent.Component, out var service))
            {
                Services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
                Print("SERVICE STARTED " + intent.Component.Name);
                service.OnCreate();
            }
            service.OnStartCommand(intent, 0, ++startId);
        }, 0);

        internal static void StopService(Intent intent) => Looper.MainLooper.Enqueue(() =>
        {
            if (Services.Remove(intent.Component, out var service))
            {
                Print("SERVICE STOPPED " + intent.Component.Name);
                service.OnDestroy();
            }
        }, 0);

        /// <summary>
        /// Gives a call's new state to every registered listener, then the PHONE_STATE broadcast to a new instance of
        /// each receiver that the app declares for it.
        /// </summary>
        internal static void Call(CallState state, string number)
        {
            foreach (var listener in Listeners.ToArray())
                listener.OnCallStateChanged(state, number);

            var intent = new Intent(PhoneStateAction);
            intent.Extras.Values["state"] = new[] { TelephonyManager.ExtraStateIdle, TelephonyManager.ExtraStateRinging, TelephonyManager.ExtraStateOffhook }[(int)state];
            intent.Extras.Values["incoming_number"] = number;
            foreach (var receiver in app.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(PhoneStateAction))))
                ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(applicationContext, intent);
        }
    }
}

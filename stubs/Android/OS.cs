// Stand-in for the Android platform: the Android.OS, Android.Runtime and Java.Lang members that PhoneListener.Droid
// calls. The main thread's Looper runs posted work in order of time, then of posting.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        KitkatWatch = 20,
        M = 23,
        O = 26,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.Sdk;
        }
    }

    /// <summary>
    /// This stub holds only string values, unlike Android's Bundle, which holds many types.
    /// </summary>
    public class Bundle
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();
    }

    public interface IBinder
    {
    }

    public sealed class Looper
    {
        [ThreadStatic]
        static Looper current;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        readonly List<(long Due, long Order, Action Work)> queue = new List<(long, long, Action)>();
        long posted;

        public static Looper MainLooper { get; private set; }

        internal static Looper MyLooper() => current;

        internal static void PrepareMainLooper() => current = MainLooper = new Looper();

        internal void Enqueue(Action work, long delayMillis)
        {
            lock (queue)
            {
                queue.Add((clock.ElapsedMilliseconds + delayMillis, posted++, work));
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// Runs the queue on this thread for good.
        /// </summary>
        internal void Loop()
        {
            while (true)
            {
                Action work = null;
                lock (queue)
                {
                    var next = queue.OrderBy(m => m.Due).ThenBy(m => m.Order).FirstOrDefault();
                    long now = clock.ElapsedMilliseconds;
                    if (next.Work == null)
                        Monitor.Wait(queue);
                    else if (next.Due > now)
                        Monitor.Wait(queue, (int)(next.Due - now));
                    else
                    {
                        queue.Remove(next);
                        work = next.Work;
                    }
                }
                work?.Invoke();
            }
        }
    }

    public class Handler
    {
        readonly Looper looper;

        /// <summary>
        /// Binds to the calling thread's looper; as on Android, a thread that has none can't make one.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? throw new InvalidOperationException("Can't create handler inside thread that has not called Looper.prepare()"))
        {
        }

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Java.Lang.Runnable runnable)
        {
            looper.Enqueue(runnable.Run, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Enqueue(action, delayMillis);
            return true;
        }
    }

    public class PowerManager
    {
        /// <summary>
        /// Both values follow the lock in this stub; on Android the screen can be on while the
        /// keyguard is locked.
        /// </summary>
        public bool IsInteractive => !Phone.Locked;
        public bool IsScreenOn => !Phone.Locked;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Only library resource ids would change here, and the app uses none.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    public class Runnable
    {
        readonly Action handler;

        public Runnable(Action handler)
        {
            this.handler = handler;
        }

        public void Run() => handler();
    }

    public sealed class Class
    {
        Class(string canonicalName)
        {
            CanonicalName = canonicalName;
        }

        public string CanonicalName { get; }

        /// <summary>
        /// The name here is the .NET type name with '+' turned into '.', whereas Xamarin.Android
        /// gives the Java name of the type's generated peer class.
        /// </summary>
        public static Class FromType(Type type) => new Class(type.FullName.Replace('+', '.'));
    }
}

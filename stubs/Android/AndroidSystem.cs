// Stand-in for the Android system that the head calls: activities and their start, the main thread's
// looper, bundles, toasts (written to standard output as "[toast] text"), the log (standard error) and
// the default locale (from the machine's LANG). No Android SDK or device exists on this machine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>No library resources are linked here: the head's designer ids stay as they are.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.OS
{
    public class Bundle : Dictionary<string, object>
    {
    }

    /// <summary>The main thread: runs posted work in order, with a SynchronizationContext so awaits resume on it,
    /// and its idle handlers each time the queue runs empty.</summary>
    public sealed class Looper
    {
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper());
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Action> idleHandlers = new List<Action>();
        readonly List<ManualResetEventSlim> idleWaiters = new List<ManualResetEventSlim>();
        readonly Thread thread;

        public static Looper MainLooper => main.Value;

        public SynchronizationContext Context { get; }

        Looper()
        {
            Context = new LooperSynchronizationContext(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public void Post(Action action) => queue.Add(action);

        public void AddIdleHandler(Action handler) => idleHandlers.Add(handler);

        public void RemoveIdleHandler(Action handler) => idleHandlers.Remove(handler);

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrentThread)
                return func();

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>Waits until the main thread has run what is queued now and then its idle handlers; on the main
        /// thread itself (QuitApplication) that runs as soon as the current work returns.</summary>
        public void WaitForIdle()
        {
            if (IsCurrentThread)
                return;
            var idle = new ManualResetEventSlim();
            Post(() => idleWaiters.Add(idle));
            idle.Wait();
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                if (!queue.TryTake(out var action))
                {
                    foreach (var handler in idleHandlers.ToList())
                        Run(handler);
                    idleWaiters.ForEach(waiter => waiter.Set());
                    idleWaiters.Clear();
                    action = queue.Take();
                }
                Run(action);
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("E/AndroidRuntime: FATAL EXCEPTION: main " + ex);
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper) => this.looper = looper;

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        internal void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();
    }

    public static class Application
    {
        public static Android.Content.Context Context { get; internal set; }
    }

    /// <summary>The system side of an app's start and end: the app runs in the device's locale; the main launcher
    /// activity of the package is created on the main thread, and stopped and destroyed there when the app ends;
    /// the app ends once the main thread has run what that queued (a last save of the settings).</summary>
    public static class ActivityThread
    {
        static Activity current;

        public static Activity Launch(Assembly package)
        {
            var type = package.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var locale = Java.Util.Locale.Default;
            var culture = new System.Globalization.CultureInfo(locale.Country.Length > 0 ? locale.Language + "-" + locale.Country : locale.Language);
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            return Android.OS.Looper.MainLooper.Invoke(() =>
            {
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = culture;
                current = (Activity)Activator.CreateInstance(type);
                Application.Context = current;
                current.PerformCreate(null);
                return current;
            });
        }

        public static void Stop()
        {
            Android.OS.Looper.MainLooper.Invoke(() =>
            {
                current?.PerformStop();
                current?.PerformDestroy();
                current = null;
            });
            Android.OS.Looper.MainLooper.WaitForIdle();
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        static readonly List<Toast> active = new List<Toast>();
        readonly string text;
        readonly TimeSpan duration;
        DateTime shownAt;

        Toast(string text, ToastLength length)
        {
            this.text = text;
            duration = TimeSpan.FromSeconds(length == ToastLength.Long ? 3.5 : 2);
        }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show()
        {
            shownAt = DateTime.UtcNow;
            lock (active)
                active.Add(this);
            Console.WriteLine("[toast] " + text);
        }

        public void Cancel()
        {
            lock (active)
                active.Remove(this);
        }

        /// <summary>The toasts on the screen now: shown, not cancelled and not yet timed out.</summary>
        public static IList<string> Showing
        {
            get
            {
                lock (active)
                {
                    active.RemoveAll(t => DateTime.UtcNow - t.shownAt > t.duration);
                    return active.Select(t => t.text).ToList();
                }
            }
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Info(string tag, string message) => Console.Error.WriteLine($"I/{tag}: {message}");

        public static void Warn(string tag, string message) => Console.Error.WriteLine($"W/{tag}: {message}");

        public static void Error(string tag, string message) => Console.Error.WriteLine($"E/{tag}: {message}");
    }
}

namespace Java.Util
{
    public sealed class Locale
    {
        Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }

        public string Country { get; }

        /// <summary>The device's locale, from LANG (for example de_DE.UTF-8); en_US where LANG names none.</summary>
        public static Locale Default
        {
            get
            {
                var lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0];
                var parts = lang.Split('_');
                if (parts[0].Length != 2)
                    return new Locale("en", "US");
                return new Locale(parts[0], parts.Length > 1 ? parts[1] : "");
            }
        }

        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
    }
}

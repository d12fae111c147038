// Stand-in for the device half of Xamarin.Essentials: the served package's netstandard build throws for
// every call the app makes. This is the headless phone: its screen, network, permissions, main thread and browser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Assembly AppAssembly;
        internal static SynchronizationContext MainContext;

        /// <summary>Called by the activity on the main thread: the app package is the activity's assembly.</summary>
        public static void Init(object activity, object bundle)
        {
            AppAssembly = activity.GetType().Assembly;
            MainContext = SynchronizationContext.Current;
        }
    }

    public enum AppTheme { Unspecified, Light, Dark }

    public static class AppInfo
    {
        public static string Name => Platform.AppAssembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

        public static string VersionString => Platform.AppAssembly?.GetName().Version.ToString(3);

        /// <summary>The phone's system theme, light unless switched.</summary>
        public static AppTheme RequestedTheme { get; set; } = AppTheme.Light;
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The stand-in phone: 360 × 640 dp at density 2, upright.</summary>
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(720, 1280, 2, DisplayOrientation.Portrait);
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// This stub reports Internet whenever any non-loopback interface is up, without testing
        /// reachability, and never reports Local or ConstrainedInternet. Xamarin.Essentials reads
        /// the platform's own network state.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet
                : NetworkAccess.None;
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        static readonly HashSet<Type> granted = new HashSet<Type>();

        public abstract class BasePermission { }

        public class Microphone : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new()
        {
            lock (granted)
                return Task.FromResult(granted.Contains(typeof(T)) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        /// <summary>The user of the stand-in phone allows what the app asks for.</summary>
        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new()
        {
            lock (granted)
                granted.Add(typeof(T));
            return CheckStatusAsync<T>();
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => Platform.MainContext != null && SynchronizationContext.Current == Platform.MainContext;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Platform.MainContext.Post(_ => action(), null);
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            // This stub only writes the address to standard output, where Xamarin.Essentials opens
            // it in a browser.
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            // This stub also only writes to standard output, where Xamarin.Essentials hands the
            // URI to the system to open.
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }
    }
}

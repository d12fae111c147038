// The system's part of a start on this machine, in place of an Android device: it sets the device's
// documents folder, points the app's server URLs at this machine, starts the head's main activity, then
// reads touch commands from standard input and prints the screen after each. End of input ends the app.
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Launcher
{
    public static class Program
    {
        /// <summary>Settings: DEVICE_HOME (the device's home folder, default ./device), BACKEND_URL (the update and
        /// request server, default http://127.0.0.1:5080/), AUDIO_INPUT (the microphone's WAV file, read by the recorder).</summary>
        public static void Start()
        {
            var home = Path.GetFullPath(Environment.GetEnvironmentVariable("DEVICE_HOME") ?? "device");
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.CreateDirectory(Path.Combine(home, "Documents"));

            var backend = (Environment.GetEnvironmentVariable("BACKEND_URL") ?? "http://127.0.0.1:5080/").TrimEnd('/') + "/";
            App.Code.AppSettings.UpdateWebserviceUrl = backend;
            App.Code.AppSettings.RequestWebserviceUrl = backend + "request";

            ActivityThread.Launch(typeof(App.Droid.MainActivity).Assembly);
        }

        /// <summary>Waits until the main thread has run what is queued now, and the screen has followed.</summary>
        public static void Settle()
        {
            Looper.MainLooper.WaitForIdle();
            Looper.MainLooper.WaitForIdle();
        }

        /// <summary>Runs a touch command as soon as what it touches is shown (within 5 s), as a user waits for the
        /// screen; returns the error when it still cannot be done.</summary>
        public static string Run(string command)
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            string error;
            while ((error = Screen.Current.Execute(command)) != null && waited.Elapsed.TotalSeconds < 5)
                Thread.Sleep(50);
            Settle();
            return error;
        }

        public static void Main()
        {
            Start();
            Settle();
            Console.WriteLine(Screen.Current.Render());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("wait "))
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(5), System.Globalization.CultureInfo.InvariantCulture)));
                else
                {
                    Console.WriteLine("> " + line);
                    var error = Run(line);
                    if (error != null)
                        Console.WriteLine("! " + error);
                }
                Settle();
                Console.WriteLine(Screen.Current.Render());
            }

            ActivityThread.Stop();
        }
    }
}

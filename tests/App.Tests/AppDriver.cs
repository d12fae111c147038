using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>Starts the app as the Launcher does (MainActivity, then App) on a fresh device folder,
    /// and reads what it shows and writes.</summary>
    public sealed class AppDriver : IDisposable
    {
        readonly TextWriter console = Console.Out;
        readonly StringBuilder output = new StringBuilder();

        public AppDriver(string audioInput = null, string backendUrl = "http://127.0.0.1:9/", string home = null)
        {
            Home = home ?? Directory.CreateTempSubdirectory("device").FullName;
            Environment.SetEnvironmentVariable("DEVICE_HOME", Home);
            Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            Environment.SetEnvironmentVariable("AUDIO_INPUT", audioInput);
            Environment.SetEnvironmentVariable("BACKEND_URL", backendUrl);
            Console.SetOut(new Tee(output, console));
            Launcher.Program.Start();
            Launcher.Program.Settle();
        }

        public string Home { get; }

        public string DataPath => Path.Combine(Home, "Documents");

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public string Screen => Xamarin.Forms.Platform.Android.Screen.Current.Render();

        public void Do(string command)
        {
            Assert.Null(Xamarin.Forms.Platform.Android.Screen.Current.Execute(command));
            Launcher.Program.Settle();
        }

        /// <summary>Waits until the screen shows the text, and returns the screen.</summary>
        public string WaitForScreen(string text, int seconds = 10) => WaitFor(() => Screen, text, seconds);

        public string WaitForOutput(string text, int seconds = 10) => WaitFor(() => Output, text, seconds);

        static string WaitFor(Func<string> read, string text, int seconds)
        {
            var clock = Stopwatch.StartNew();
            string value;
            while (!(value = read()).Contains(text))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    Assert.Fail($"'{text}' did not show within {seconds} s:\n{value}");
                Thread.Sleep(50);
            }
            return value;
        }

        public void Dispose()
        {
            ActivityThread.Stop();
            Console.SetOut(console);
        }

        sealed class Tee : TextWriter
        {
            readonly StringBuilder copy;
            readonly TextWriter inner;

            public Tee(StringBuilder copy, TextWriter inner)
            {
                this.copy = copy;
                this.inner = inner;
            }

            public override Encoding Encoding => inner.Encoding;

            public override void Write(char value)
            {
                lock (copy) copy.Append(value);
            }

            public override void Write(string value)
            {
                lock (copy) copy.Append(value);
            }
        }
    }
}

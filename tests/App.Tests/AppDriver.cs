/*
 * Runs the app inside the test process. The constructor prepares a device home folder and can copy
 * the release's product data into it. It then sets the environment variables that the Launcher and
 * the stubs read, captures standard output and error into one buffer, starts the app and lets it
 * settle. Tests send touch commands with Do, read Screen or Output, and poll for text. Dispose
 * stops the app and restores the console writers. Tests run one at a time (the assembly
 * attribute), because environment variables and console writers are shared by the whole process.
 */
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
        /// <summary>
        /// The original writers are kept so that Dispose can put them back.
        /// </summary>
        readonly TextWriter console = Console.Out;
        readonly TextWriter error = Console.Error;
        readonly StringBuilder output = new StringBuilder();

        public AppDriver(string audioInput = null, string backendUrl = "http://127.0.0.1:9/", string home = null, bool installData = false)
        {
            Home = home ?? Directory.CreateTempSubdirectory("device").FullName;
            // The files go under Documents/AppData, so the app starts with product data already in
            // place.
            if (installData)
                CopyFolder(BackendServer.Release, Path.Combine(Home, "Documents", "AppData"));
            Environment.SetEnvironmentVariable("DEVICE_HOME", Home);
            Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            // Passing null removes the variable, so the recorder stub records silence unless a
            // test gives a WAV file.
            Environment.SetEnvironmentVariable("AUDIO_INPUT", audioInput);
            Environment.SetEnvironmentVariable("BACKEND_URL", backendUrl);
            // Tee only appends to the shared buffer and does not pass text on, so during a test
            // nothing reaches the real console.
            Console.SetOut(new Tee(output, console));
            Console.SetError(new Tee(output, error));
            // Start, then Settle, so the first screen is rendered before the constructor returns.
            Launcher.Program.Start();
            Launcher.Program.Settle();
        }

        public string Home { get; }

        public string DataPath => Path.Combine(Home, "Documents");

        /// <summary>Standard output and standard error: toasts, alerts, the browser, the log.</summary>
        public string Output
        {
            // It locks the same StringBuilder that Tee locks, so a read never overlaps an append
            // from another thread.
            get { lock (output) return output.ToString(); }
        }

        public string Screen => Xamarin.Forms.Platform.Android.Screen.Current.Render();

        /// <summary>
        /// Run retries for up to 5 s and returns the last error text, which Assert.Null reports as
        /// the failure.
        /// </summary>
        public void Do(string command) => Assert.Null(Launcher.Program.Run(command));

        /// <summary>On the measure page: calibrates on the input's quiet start, then measures its decay.</summary>
        public string Measure()
        {
            // Messen is tapped only after the button shows, which needs calibration to have
            // finished first. The result page gets 20 s, because the recorder stub records in real
            // time.
            Do("tap Kalibrieren");
            WaitForScreen("[Messen]");
            Do("tap Messen");
            return WaitForScreen("PRODUKTVORSCHLÄGE", 20);
        }

        /// <summary>Waits until the screen shows the text, and returns the screen.</summary>
        public string WaitForScreen(string text, int seconds = 10) => WaitFor(() => Screen, text, seconds);

        public string WaitForOutput(string text, int seconds = 10) => WaitFor(() => Output, text, seconds);

        /// <summary>
        /// It polls every 50 ms and returns the first read that contains the text. With seconds =
        /// 10 it takes about 200 reads before Assert.Fail throws, and that ends the loop.
        /// </summary>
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

        /// <summary>
        /// Relative paths are kept and subfolders are made: from/x/y.json becomes to/x/y.json.
        /// File.Copy does not overwrite, so a target file that already exists throws IOException.
        /// </summary>
        internal static void CopyFolder(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public void Dispose()
        {
            // The app is stopped before the writers are restored, so anything it writes while
            // stopping still lands in the buffer.
            ActivityThread.Stop();
            Console.SetOut(console);
            Console.SetError(error);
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

            /// <summary>
            /// The base TextWriter sends its other Write and WriteLine calls through these two
            /// overrides.
            /// </summary>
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

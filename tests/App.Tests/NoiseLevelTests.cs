/*
 * Tests the sound level meter page by parsing its current, MIN, AVG and MAX dB readings from the
 * screen text. Read returns null while the page shows "--" placeholders. WaitForReading polls Read
 * until a reading meets a condition, because the meter updates continuously. The audio input is
 * switched mid-test through the AUDIO_INPUT environment variable, with a Reset after each switch.
 * The second test checks that a calibration offset set in one app run is saved under the home
 * folder and applied in the next run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace App.Tests
{
    public class NoiseLevelTests
    {
        /// <summary>
        /// Captures four numbers: the current level after the info icon, then MIN, AVG and MAX;
        /// Singleline lets the lazy .*? cross line breaks.
        /// </summary>
        static readonly Regex Readings = new Regex(@"== NoiseLevelPage ==\s+\(info\.svg\)\s+(\S+)\s+dB.*?MIN\s+(\S+)\s+dB\s+AVG\s+(\S+)\s+dB\s+MAX\s+(\S+)\s+dB", RegexOptions.Singleline);

        static double[] Read(AppDriver app)
        {
            var match = Readings.Match(app.WaitForScreen("== NoiseLevelPage =="));
            // Any "--" in the match means no readings are shown; otherwise each group is parsed
            // with German culture, so "45,3" becomes 45.3.
            return match.Value.Contains("--") ? null : new[] { 1, 2, 3, 4 }.Select(g => double.Parse(match.Groups[g].Value, CultureInfo.GetCultureInfo("de-DE"))).ToArray();
        }

        static double[] WaitForReading(AppDriver app, Func<double[], bool> condition)
        {
            // Polls up to 100 times with 100 ms pauses, about 10 s, then fails and shows the
            // screen.
            for (var i = 0; i < 100; i++)
            {
                var values = Read(app);
                if (values != null && condition(values))
                    return values;
                System.Threading.Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException("no such reading:\n" + app.Screen);
        }

        [Fact]
        public void MeterFollowsTheInputAndStopsAndResetsOnTouch()
        {
            using var app = new AppDriver(audioInput: TestAudio.Tone(0.01));
            app.Do("tab Lautstärke");
            app.WaitForScreen("-- popup CalibrateView --");
            app.Do("tap close.svg");
            // An input amplitude of 0.01 is expected to read between 40 and 49 dB.
            var quiet = WaitForReading(app, v => true)[0];
            Assert.InRange(quiet, 40, 49);
            app.WaitForScreen("So laut wie Vogelgezwitscher");

            Environment.SetEnvironmentVariable("AUDIO_INPUT", TestAudio.Tone(0.1));
            app.Do("tap Reset");
            app.WaitForOutput("[toast] Die Messwerte wurden zurückgesetzt.");
            // Ten times the amplitude is 20 * log10(10) = 20 dB more, hence the 18 to 22 dB range
            // below.
            var loud = WaitForReading(app, v => v[0] > quiet + 10);
            Assert.InRange(loud[0] - quiet, 18, 22);
            // The statistics must keep MIN <= AVG <= MAX; the message lists the four values when
            // they don't.
            Assert.True(loud[1] <= loud[2] && loud[2] <= loud[3], string.Join(" ", loud));
            // A 63 Hz tone of the same amplitude reads at least the 26 dB that the equalizer cuts there below it.
            Environment.SetEnvironmentVariable("AUDIO_INPUT", TestAudio.Tone(0.1, frequency: 63));
            app.Do("tap Reset");
            WaitForReading(app, v => v[0] < loud[0] - 26);

            app.Do("tap Stopp");
            app.WaitForOutput("[toast] Die Messung wurde angehalten.");
            app.Do("tap Reset");
            // After Stopp, Reset leaves the meter stopped with "--" placeholders, so Read returns
            // null until Start.
            app.WaitForScreen("[Start]");
            Assert.Null(Read(app));
            app.Do("tap Start");
            app.WaitForOutput("[toast] Die Messung wurde gestartet.");
            WaitForReading(app, v => true);
        }

        [Fact]
        public void CalibrationOffsetIsSavedAndShownInTheMeter()
        {
            var input = TestAudio.Tone(0.01);
            string home;
            double raw;
            using (var app = new AppDriver(audioInput: input))
            {
                home = app.Home;
                app.Do("tab Lautstärke");
                app.WaitForScreen("-- popup CalibrateView --");
                raw = WaitForReading(app, v => true)[0];
                // Sets the calibration stepper to +3 dB, which the popup shows added to the raw
                // level.
                app.Do("step ValueStepper = 3");
                app.WaitForScreen($"{raw + 3}\ndB\n(+3)");
            }

            // The popup's closing at the app's end saved the offset: the store reads back.
            Assert.Contains("DbOffset", File.ReadAllText(Path.Combine(home, ".local", "share", "PropertyStore.forms")));
            using (var app = new AppDriver(audioInput: input, home: home))
            {
                app.Do("tab Lautstärke");
                // In the second run with the same home, the reading already includes the +3 offset
                // and no calibration popup appears.
                Assert.Equal(raw + 3, WaitForReading(app, v => true)[0]);
                Assert.DoesNotContain("CalibrateView", app.Screen);
            }
        }
    }
}

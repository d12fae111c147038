/*
 * Tests the reverberation time (RT60) feature at two levels. The UI path is driven with synthetic
 * decays from TestAudio: choose a room, calibrate, measure, then compare the result with the
 * required time and the absorber suggestions. Three tests call the code directly: the chart
 * drawer's fit of the decay, the AudioMath.T formula and ProductProvider's suggestions. Seconds
 * reads a labelled value in seconds from screen text and is shared with MeasurementTests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using App.Code;
using App.Code.Audio;
using App.Code.Providers;
using SkiaSharp;
using Xunit;

namespace App.Tests
{
    public class ReverberationTests
    {
        /// <summary>
        /// Takes the German-decimal number followed by " s" after the label; for "Gemessen 1,20 s"
        /// it returns 1.2.
        /// </summary>
        internal static double Seconds(string screen, string label) =>
            double.Parse(Regex.Match(screen, label + @"\s+([\d,]+) s").Groups[1].Value, CultureInfo.GetCultureInfo("de-DE"));

        [Fact]
        public void CalibrateAndMeasureGiveTheRt60OfTheFileAndSuggestAbsorbers()
        {
            using var app = new AppDriver(audioInput: TestAudio.Decay(1.2), installData: true);
            app.WaitForScreen("< Besprechungsraum > (1/4)");
            // Swiping 2 moves the room carousel from item 1 to item 3.
            app.Do("swipe 2");
            app.WaitForScreen("< Klassenzimmer > (3/4)\nKlassenzimmer");
            app.Do("step MeasureLength = 6");
            app.Do("step MeasureWidth = 5");
            app.Do("tap Messen");
            var screen = app.WaitForScreen("== MeasurePage ==");
            Assert.Contains("Klassenzimmer\nLänge: 6,0 m\nBreite: 5,0 m\nHöhe: 3,0 m", screen);
            // Messen is hidden until calibration has found the noise floor.
            Assert.DoesNotContain("[Messen]", screen);

            screen = app.Measure();
            Assert.Contains("[toast] Erzeugen Sie nach dem Tippen auf Messen", app.Output);

            var measured = Seconds(screen, "Gemessen");
            var required = Seconds(screen, "Benötigt");
            // The measured time must be within 10 % of the 1.2 s in the input file.
            Assert.InRange(measured, 1.08, 1.32);
            // The required time is AudioMath.T for height 3, length 6 and width 5 in group A4,
            // rounded to two decimals as shown.
            Assert.Equal(Math.Round(AudioMath.T(3, 6, 5, RequirementGroupEnum.A4), 2), required);
            // The shown percentage is measured / required * 100, allowed to be off by up to 2
            // points.
            Assert.InRange(int.Parse(Regex.Match(screen, @"(\d+) %").Groups[1].Value), measured / required * 100 - 2, measured / required * 100 + 2);
            Assert.Contains("(chart 340x340)", screen);
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "result-wave.png")));
            Assert.Matches(@"- \d+ x Deckensegel \| 120 x 120 cm", screen);

            app.Do("tap Stellwand");
            // A suggestion without a content page shows an alert instead of navigating.
            app.WaitForOutput("[alert] Hinweis: Zu diesem Produkt gibt es keine weiteren Informationen.");
            app.Do("tap Deckensegel");
            Assert.Contains("Deckensegel werden frei im Raum abgehängt", app.WaitForScreen("== ApplianceProductContentPage =="));
        }

        [Fact]
        public void SilentInputCannotBeCalibrated()
        {
            using var app = new AppDriver(installData: true);
            app.Do("tap Messen");
            app.Do("tap Kalibrieren");
            app.WaitForOutput("[toast] Der Ruhepegel konnte nicht ermittelt werden.");
            // Without an audio input the noise floor can't be found, so only Kalibrieren stays on
            // screen.
            Assert.DoesNotContain("[Messen]", app.WaitForScreen("[Kalibrieren]\n"));
        }

        [Fact]
        public void TooShortDecayIsNoSignal()
        {
            using var app = new AppDriver(audioInput: TestAudio.Decay(0.1), installData: true);
            app.Do("tap Messen");
            app.Do("tap Kalibrieren");
            app.WaitForScreen("[Messen]");
            app.Do("tap Messen");
            // A decay this short gives no result; the toast may take up to 15, passed as the wait
            // limit.
            app.WaitForOutput("[toast] Es wurde kein ausreichendes Signal erkannt.", 15);
            Assert.Contains("Noch kein Ergebnis vorhanden.", app.Screen);
        }

        [Fact]
        public void DrawerFitsTheDecayFromItsLoudestBlock()
        {
            var random = new Random(3);
            // Two seconds of 44.1 kHz noise; exp(-6.9078 t / 0.8) falls to 1/1000 (-60 dB) at t =
            // 0.8 s, and Math.Min adds a 10 ms (441 sample) fade-in.
            var samples = Enumerable.Range(0, 44100 * 2)
                .Select(i => (float)(0.5 * (random.NextDouble() * 2 - 1) * Math.Exp(-6.9078 * i / 44100.0 / 0.8) * Math.Min(1, i / 441.0)))
                .ToList();
            using var surface = SKSurface.Create(new SKImageInfo(400, 300));
            using var drawer = new ReverberationChartDrawer(new ReverberationChartDrawerArgs { Canvas = surface.Canvas, BackgroundNoiseLevel = 30, Samples = samples, ImageWidth = 400, ImageHeight = 300 });

            drawer.Draw();

            // The drawer must recover the 0.8 s within 2.5 %.
            Assert.InRange(drawer.ReverberationTime, 0.78, 0.82);
        }

        [Fact]
        public void RequiredReverberationTimeFollowsVolumeForAAndHeightForB()
        {
            // Group A depends on the room volume: 3 x 10 x 8 = 240 m³ gives 0.45 * log10(240) +
            // 0.07.
            Assert.Equal(0.45 * Math.Log10(240) + 0.07, AudioMath.T(3, 10, 8, RequirementGroupEnum.A1), 10);
            // Group B depends on the height only: 2.5 m gives 0.163 / 0.15, 3 m gives 0.163 * 9.49
            // * ln 3.
            Assert.Equal(0.163 / 0.15, AudioMath.T(2.5, 10, 8, RequirementGroupEnum.B2), 10);
            Assert.Equal(0.163 * 9.49 * Math.Log(3), AudioMath.T(3, 10, 8, RequirementGroupEnum.B2), 10);
        }

        [Fact]
        public void SuggestionsCountWholeAbsorbersPerDimensionAndSkipThoseWithoutSurface()
        {
            using var app = new AppDriver(installData: true);

            // Suggestions for a reverberation time of 2.0 s are expected to be exactly these three
            // lines, in this order.
            var suggestions = App.GetService<ProductProvider>().GetProductSuggestions(2.0);

            Assert.Equal(new[] { "1 x Deckensegel 120 x 120 cm", "2 x Wandabsorber 120 x 60 cm", "5 x Wandabsorber 60 x 60 cm" },
                suggestions.Select(s => s.DisplayTitle + " " + s.Dimension));
        }
    }
}

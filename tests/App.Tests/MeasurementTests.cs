/*
 * Covers the life cycle of saved measurements: saving one from a live measurement, listing them,
 * opening one and deleting one. Measurements come either from the app itself, fed the simulated
 * decay from TestAudio through app.Measure, or from SavedMeasurement.Write, which seeds files
 * under DataPath/Measurements. Assertions read both the screen text and the files on disk, which
 * are parsed back into MeasurementModel with Newtonsoft.Json.
 */
using System;
using System.IO;
using System.Linq;
using App.Code.Models;
using Newtonsoft.Json;
using Xunit;

namespace App.Tests
{
    public class MeasurementTests
    {
        [Fact]
        public void SaveWritesTheMeasurementAndItsChart()
        {
            // The decaying burst as microphone input gives Measure a result that can be saved.
            using var app = new AppDriver(audioInput: TestAudio.Decay(1.0), installData: true);
            app.Do("tap Messen");
            app.Measure();
            app.Do("tap Speichern");
            // The popup proposes a numbered default name before anything is typed.
            Assert.Contains("Name: [Messung (1)]", app.WaitForScreen("-- popup SaveView --"));
            app.Do("type Name =");
            // An empty name disables Speichern; EndsWith pins the two buttons as the popup's last
            // lines.
            Assert.EndsWith("[Abbrechen]\n[Speichern] (disabled)", app.Screen.Replace("\r", ""));
            app.Do("type Name = Büro Nord");
            // Saving fails while the measurements folder is missing; the popup stays for another try.
            Directory.Delete(Path.Combine(app.DataPath, "Measurements"));
            app.Do("tap Speichern");
            app.WaitForOutput("[alert] Fehler: ");
            // After the failed save the Speichern button is enabled again, so the same name can be
            // retried.
            Assert.EndsWith("[Abbrechen]\n[Speichern]", app.Screen.Replace("\r", ""));
            Directory.CreateDirectory(Path.Combine(app.DataPath, "Measurements"));
            app.Do("tap Speichern");
            app.WaitForOutput("[toast] Die Messung wurde gespeichert.");

            Assert.DoesNotContain("popup", app.Screen);
            // Single also asserts that exactly one measurement was written; its chart has the same
            // base name with a .png extension.
            var file = Directory.GetFiles(Path.Combine(app.DataPath, "Measurements"), "*.rt60m").Single();
            var saved = JsonConvert.DeserializeObject<MeasurementModel>(File.ReadAllText(file));
            Assert.Equal("Büro Nord", saved.Name);
            Assert.NotEmpty(saved.RawSamples);
            Assert.True(File.Exists(Path.ChangeExtension(file, ".png")));
        }

        [Fact]
        public void ListShowsTheNewestFirstAndClosesFromTheEmptyState()
        {
            // A fresh home directory, seeded under its Documents folder, is what the list reads
            // when the driver is given this home.
            var home = Directory.CreateTempSubdirectory("device").FullName;
            SavedMeasurement.Write(Path.Combine(home, "Documents"), "Alt", new DateTime(2026, 3, 1, 9, 0, 0));
            SavedMeasurement.Write(Path.Combine(home, "Documents"), "Neu", new DateTime(2026, 6, 1, 9, 0, 0));
            using (var app = new AppDriver(home: home))
            {
                app.Do("tap Ihre Messungen");
                // The list is ordered by DateCreated, newest first, with each date shown as
                // dd.MM.yyyy HH:mm.
                Assert.Contains("- Neu | 01.06.2026 09:00\n- Alt | 01.03.2026 09:00", app.WaitForScreen("== MeasurementsPage (modal) ==").Replace("\r", ""));
            }

            // A driver without a seeded folder shows the empty state.
            using (var app = new AppDriver())
            {
                app.Do("tap Ihre Messungen");
                Assert.Contains("Sie haben noch keine Messungen gespeichert.", app.WaitForScreen("== MeasurementsPage (modal) =="));
                // The empty state's button closes the modal and returns to the measuring tab.
                app.Do("tap Jetzt messen");
                app.WaitForScreen("== ReverberantPage ==");
            }
        }

        [Fact]
        public void RowOpensTheMeasurementWithItsResultComputedAgain()
        {
            using var app = new AppDriver(installData: true);
            // The page recomputes the seeded 0.8 s from RawSamples; the expected range below is
            // 0.8 plus or minus 5 %.
            SavedMeasurement.Write(app.DataPath, "Büro Nord", DateTime.Now, rt60: 0.8);
            app.Do("tap Ihre Messungen");
            app.Do("tap Büro Nord");

            var screen = app.WaitForScreen("PRODUKTVORSCHLÄGE");
            Assert.Contains("== MeasurementPage (modal) ==\nBüro Nord", screen.Replace("\r", ""));
            // The room values come from the seeded model (5 x 4 x 3 m) and are shown with German
            // decimal commas.
            Assert.Contains("Besprechungsraum\nLänge: 5,0 m\nBreite: 4,0 m\nHöhe: 3,0 m", screen.Replace("\r", ""));
            Assert.InRange(ReverberationTests.Seconds(screen, "Gemessen"), 0.76, 0.84);
        }

        [Fact]
        public void DeleteRemovesTheRowAndBothFiles()
        {
            using var app = new AppDriver();
            var id = SavedMeasurement.Write(app.DataPath, "Büro Nord", DateTime.Now);
            app.Do("tap Ihre Messungen");
            app.WaitForScreen("- Büro Nord");
            // Picks Löschen from the row's context menu.
            app.Do("menu Büro Nord = Löschen");

            Assert.Contains("Sie haben noch keine Messungen gespeichert.", app.WaitForScreen("[Jetzt messen]"));
            // Both the .rt60m file and its .png must be gone for this id.
            Assert.Empty(Directory.GetFiles(Path.Combine(app.DataPath, "Measurements"), id + ".*"));
            app.Do("tap close.svg");
            app.Do("tap Ihre Messungen");
            // Reopening the list checks that the deletion is kept, not only that the row was
            // removed.
            Assert.DoesNotContain("Büro Nord", app.WaitForScreen("== MeasurementsPage (modal) =="));
        }
    }
}

/*
 * Tests the product data update against a local BackendServer. On a first start the app offers a
 * release, installs it on request and shows its rooms and appliances without leaving a zip in the
 * temp folder. A second start with the same home finds its data current and offers nothing. The
 * second test changes the published version while the offer is open, so the download fails and the
 * server's 404 is shown.
 */
using System.IO;
using Xunit;

namespace App.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The zip files in the temp folder are compared before and after installing to show that
        /// the download was removed.
        /// </summary>
        static string[] TempZips() => Directory.GetFiles(Path.GetTempPath(), "*.zip");

        [Fact]
        public void FirstStartInstallsTheReleaseAndTheNextStartIsCurrent()
        {
            using var backend = new BackendServer();
            var zips = TempZips();
            string home;
            using (var app = new AppDriver(backendUrl: backend.Url))
            {
                home = app.Home;
                app.WaitForScreen("Neue Produktdaten verfügbar");
                app.Do("tap Jetzt installieren");
                app.WaitForOutput("[toast] Die Produktdaten wurden aktualisiert.");

                Assert.Contains("< Besprechungsraum > (1/4)", app.WaitForScreen("Besprechungsraum"));
                app.Do("tab Anwendungen");
                Assert.Contains("- Besprechungsraum\n- Großraumbüro\n- Klassenzimmer\n- Restaurant", app.Screen.Replace("\r", ""));
                // No zip is left in the temp folder after installing.
                Assert.Equal(zips, TempZips());
            }

            using (var app = new AppDriver(backendUrl: backend.Url, home: home))
            {
                app.WaitForScreen("== ReverberantPage ==");
                // Waits half a second so that an update popup, had one opened, would be on screen.
                System.Threading.Thread.Sleep(500);
                Assert.DoesNotContain("Neue Produktdaten", app.Screen);
            }
        }

        [Fact]
        public void RefusedDownloadIsReportedWithTheServersAnswer()
        {
            var release = Directory.CreateTempSubdirectory("release").FullName;
            // A copy of the release can be changed without touching BackendServer.Release, which
            // other tests use.
            AppDriver.CopyFolder(BackendServer.Release, release);
            using var backend = new BackendServer(release);
            using var app = new AppDriver(backendUrl: backend.Url);
            app.WaitForScreen("Neue Produktdaten verfügbar");

            // A newer release is published while the popup is open, so the offered download is gone.
            File.WriteAllText(Path.Combine(release, "VersionInfo.json"), "{ \"Version\": \"1.1\" }");
            app.Do("tap Jetzt installieren");
            // The alert shows the HTTP failure with the server's status code.
            app.WaitForOutput("[alert] Fehler: Response status code does not indicate success: 404 (Not Found).");
        }
    }
}

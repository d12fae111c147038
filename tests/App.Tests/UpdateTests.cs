using Xunit;

namespace App.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void FirstStartInstallsTheReleaseAndTheNextStartIsCurrent()
        {
            using var backend = new BackendServer();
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
            }

            using (var app = new AppDriver(backendUrl: backend.Url, home: home))
            {
                app.WaitForScreen("== ReverberantPage ==");
                System.Threading.Thread.Sleep(500);
                Assert.DoesNotContain("Neue Produktdaten", app.Screen);
            }
        }
    }
}

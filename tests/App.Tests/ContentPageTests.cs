/*
 * Drives the app through the text commands of AppDriver ("tab", "tap", "back") and asserts on the
 * rendered screen text and the output log. One test covers an appliance's content page, and two
 * cover the modal info page with and without its data file. Each test makes its own driver with
 * installed data and may change files in the data folder before navigating. It then waits for a
 * screen header before asserting, because the screen renders asynchronously.
 */
using System.IO;
using Xunit;

namespace App.Tests
{
    public class ContentPageTests
    {
        [Fact]
        public void ApplianceOpensItsContentPageWhoseLinkGoesToTheBrowser()
        {
            using var app = new AppDriver(installData: true);
            // Appends an in-page anchor link to the installed content file before the page is
            // opened, so the rendered page has a "Nach oben" link to tap; the file name is spelled
            // without umlauts while the tapped title has them.
            File.AppendAllText(Path.Combine(app.DataPath, "AppData", "Anwendungen", "Grossraumbuero.html"), "<p><a href=\"#oben\">Nach oben</a></p>");
            app.Do("tab Anwendungen");
            app.Do("tap Großraumbüro");

            var screen = app.WaitForScreen("== ApplianceProductContentPage ==");
            Assert.Contains("Im Großraumbüro mindern Absorber den Lärm", screen);
            app.Do("tap Mehr erfahren");
            // The external link is checked in the output log, where the driver records what would
            // go to the browser.
            app.WaitForOutput("[browser] https://www.example.com/grossraumbuero");
            // An in-page link of the local content keeps the page and opens nothing.
            app.Do("tap Nach oben");
            // Waits for the link to be rendered again, then checks that the same page header is
            // still on screen.
            Assert.Contains("== ApplianceProductContentPage ==", app.WaitForScreen("[link Nach oben]"));
            Assert.DoesNotContain("FATAL", app.Output);
            app.Do("back");
            Assert.Contains("== AppliancePage ==", app.Screen);
        }

        [Fact]
        public void InfoPageListsTheInfosAndOpensOneAsModalPage()
        {
            using var app = new AppDriver(installData: true);
            app.Do("tap info.svg");

            var screen = app.WaitForScreen("== InfoPage (modal) ==");
            // Carriage returns are stripped so the multi-line expectation holds with either line
            // ending; the infos are listed in alphabetical order under the app name and version.
            Assert.Contains("Raumakustik\nVersion 1.0.0\n- Datenschutz\n- Impressum\n- Nachhallzeit", screen.Replace("\r", ""));
            app.Do("tap Impressum");
            Assert.Contains("Beispielfirma GmbH", app.WaitForScreen("== InfoContentPage (modal) =="));
            app.Do("tap left.svg");
            app.WaitForScreen("== InfoPage (modal) ==");
            app.Do("tap close.svg");
            app.WaitForScreen("== ReverberantPage ==");
        }

        [Fact]
        public void InfoPageWithoutInfosJsonIsEmptyAndWarns()
        {
            using var app = new AppDriver(installData: true);
            // Removing Infos.json makes the page open empty and log a warning instead of failing.
            File.Delete(Path.Combine(app.DataPath, "AppData", "Infos.json"));
            app.Do("tap info.svg");

            var screen = app.WaitForScreen("== InfoPage (modal) ==");
            Assert.DoesNotContain("- Impressum", screen);
            app.WaitForOutput("W/App: Infos.json not found in app data folder.");
        }
    }
}

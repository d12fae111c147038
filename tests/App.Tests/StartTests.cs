using System.Text.RegularExpressions;
using Xunit;

namespace App.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheTabbedPageAndTheReverberationHintOnce()
        {
            using var app = new AppDriver();

            var screen = app.WaitForScreen("== ReverberantPage ==");
            Assert.Contains("Tabs: [Nachhallzeit] | Lautstärke | Anwendungen", screen);
            Assert.DoesNotContain("popup", screen);
            app.Do("tab 3");
            app.Do("tab 1");
            app.WaitForScreen("== ReverberantPage ==");

            Assert.Single(Regex.Matches(app.Output, @"\[toast\] Wählen Sie die Nutzung und die Maße Ihres Raumes"));
        }
    }
}

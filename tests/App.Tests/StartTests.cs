/*
 * Checks the first screen of a fresh start: the tabbed page with the reverberation tab selected,
 * no popup and the room hint shown exactly once. It also checks that the navigation bar takes the
 * light colours after the system theme changes and the tab appears again. AppInfo.RequestedTheme
 * is static, so the finally block sets it back to light for later tests.
 */
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace App.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheTabbedPageAndTheReverberationHintOnce()
        {
            AppInfo.RequestedTheme = AppTheme.Dark;
            try
            {
                using var app = new AppDriver();

                var screen = app.WaitForScreen("== ReverberantPage ==");
                Assert.Contains("Tabs: [Nachhallzeit] | Lautstärke | Anwendungen", screen);
                Assert.DoesNotContain("popup", screen);
                // The system switches to the light theme: the bar takes its light colours when the tab appears again.
                AppInfo.RequestedTheme = AppTheme.Light;
                // Leaving the tab and coming back makes it appear again, which applies the new
                // theme.
                app.Do("tab 3");
                app.Do("tab 1");
                app.WaitForScreen("== ReverberantPage ==");
                var bar = (NavigationPage)((TabbedPage)Application.Current.MainPage).Children[0];
                // Light theme: white bar background with the default text colour.
                Assert.Equal((Color.White, Color.Default), (bar.BarBackgroundColor, bar.BarTextColor));

                // The hint toast appears once in the whole output, even though the tab appeared
                // twice.
                Assert.Single(Regex.Matches(app.Output, @"\[toast\] Wählen Sie die Nutzung und die Maße Ihres Raumes"));
            }
            finally
            {
                AppInfo.RequestedTheme = AppTheme.Light;
            }
        }
    }
}

/*
 * Navigation page base that sets the Android bar height to GetPixel(45) and colors the bar for the
 * device's dark or light theme.
 */
using App.Code.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat;
using Xamarin.Essentials;
using Application = Xamarin.Forms.Application;

namespace App.Code.Base
{
    public class NavigationPage : Xamarin.Forms.NavigationPage
    {
        public NavigationPage()
        {
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetBarHeight(Application.Current.GetPixel(45));
            setTheme();
        }

        public NavigationPage(Page root)
            : base(root)
        {
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetBarHeight(Application.Current.GetPixel(45));
            setTheme();
        }

        protected override void OnAppearing()
        {
           // Reapplying the theme on every appearance picks up a theme change made while the page
           // was hidden.
           setTheme();
           base.OnAppearing();
        }


        private void setTheme()
        {
            // The dark theme gets a dark gray bar with white text. Any other theme gets a white
            // bar with the default text color.
            if(AppInfo.RequestedTheme == Xamarin.Essentials.AppTheme.Dark)
            {
                BarBackgroundColor = Color.FromHex("#2a2a2a");
                BarTextColor = Color.White;
            } else
            {
                BarBackgroundColor = Color.FromHex("#ffffff");
                BarTextColor = Color.Default;
            }
        }
    }
}

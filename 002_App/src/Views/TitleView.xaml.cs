/*
 * Shows a header logo chosen once, at construction, from the requested system theme, and opens an
 * info page modally when the info icon is tapped. The main page's busy flag guards that tap.
 */
using App.Code.Base;
using App.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleView : ContentView
    {
        public TitleView()
        {
            InitializeComponent();

            if (AppInfo.RequestedTheme == AppTheme.Dark)
            {
                ImageLogo.Source = "Images/rensatia_logo_white.png";
            }
            else
            {
                ImageLogo.Source = "Images/rensatia_logo.png";
            }
        }

        async void infoIcon_Tapped(object sender, EventArgs e)
        {
            // A tap that arrives while an earlier push is still awaited returns here, so only one
            // info page is opened at a time.
            if (Application.Current.MainPage.IsBusy)
                return;
            Application.Current.MainPage.IsBusy = true;
            await Navigation.PushModalAsync(new global::App.Code.Base.NavigationPage(new InfoPage()));
            Application.Current.MainPage.IsBusy = false;
        }
    }
}

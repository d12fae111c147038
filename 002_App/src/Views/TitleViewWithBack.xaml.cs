/*
 * Provides a header whose title, back text and logo pass straight through to named controls,
 * storing nothing itself. Tapping the back icon pops the current page with animation.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleViewWithBack : ContentView
    {
        public TitleViewWithBack()
        {
            InitializeComponent();

            // The theme is read only here, so a later theme change leaves the label colour as it
            // was. In light theme the label keeps its existing colour.
            if (AppInfo.RequestedTheme == AppTheme.Dark)
            {
                TitleLabel.TextColor = Color.White;
            }
        }

        public string TitleText
        {
            get { return TitleLabel.Text; }
            set { TitleLabel.Text = value; }
        }

        public string BackText
        {
            get { return BackLabel.Text; }
            set { BackLabel.Text = value; }
        }

        public ImageSource Logo
        {
            get { return LogoImage.Source; }
            set { LogoImage.Source = value; }
        }

        async void backIcon_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync(true);
        }
    }
}

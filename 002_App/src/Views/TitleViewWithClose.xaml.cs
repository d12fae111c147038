/*
 * A title bar with a label and logo that, when its close icon is tapped, closes the page
 * containing it by popping it modally or from the navigation stack.
 */
using System;
using App.Code.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleViewWithClose : ContentView
    {
        public TitleViewWithClose()
        {
            InitializeComponent();
            // The theme is read once, here in the constructor, so only the starting theme sets the
            // label color.
            if (AppInfo.RequestedTheme == AppTheme.Dark)
            {
                TitleLabel.TextColor = Color.White;
            }
        }
        async void closeIcon_Tapped(object sender, EventArgs e)
        {
            // A tap does nothing unless the page is this view's direct parent.
            if (Parent is ContentPage parentPage)
            {
                // Modal and pushed pages need different pop calls.
                if (parentPage.IsModal())
                {
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            
        }

        /// <summary>
        /// Plain pass-through properties, not bindable ones.
        /// </summary>
        public String TitleText
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        public ImageSource Logo
        {
            get => LogoImage.Source;
            set => LogoImage.Source = value;
        }
    }
}

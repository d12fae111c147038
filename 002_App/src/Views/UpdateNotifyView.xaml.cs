/*
 * Popup view that shows an update check result and, when confirmed, downloads and installs the
 * update, then closes itself. SetModel must run before the confirm button is tapped, because the
 * click handler reads the download URL and version from the binding context.
 */
using App.Code.Base;
using App.Code.Models.AppData;
using App.Code.Services;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateNotifyView
    {
        private readonly IAppDataUpgrader _appDataUpgrader;
        private readonly IPopupNavigation _popupNavigation;

        public UpdateNotifyView(IAppDataUpgrader appDataUpgrader, IPopupNavigation popupNavigation)
        {
            InitializeComponent();

            _appDataUpgrader = appDataUpgrader;
            _popupNavigation = popupNavigation;
        }

        /// <summary>
        /// The click handler casts the binding context back with "as", so a model of another type
        /// fails inside its try block and reaches the catch.
        /// </summary>
        public void SetModel(CheckUpdateResultModel result)
        {
            BindingContext = result;
        }

        private async void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            // IsBusy drops repeated taps until the end of this handler resets it.
            if (IsBusy) return;
            IsBusy = true;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                ConfirmButton.IsVisible = false;
                LabelUpdateInstalling.IsVisible = true;

                try
                {
                    var viewModel = BindingContext as CheckUpdateResultModel;
                    await _appDataUpgrader.DownloadAndInstallUpdateAsync(viewModel.Response.DownloadUrl);

                    await _popupNavigation.PopAsync(true);

                    ShowToastMessage(GetResourceString("UpdateInstallSuccess"));
                    Analytics.TrackEvent("Update installiert.", new Dictionary<string, string> { { "Version", viewModel.Response.CurrentVersion } });
                }
                catch (Exception ex)
                {
                    // After the failure is reported, the popup is closed anyway, so the installing
                    // label does not stay on screen.
                    await HandleException(nameof(ConfirmButton_Clicked), ex);

                    await _popupNavigation.PopAsync(true);
                }
            }
            else
            {
                // Without internet, only an alert is shown and the popup stays open.
                await DisplayAlert(GetResourceString("TitleInternetConnection"), GetResourceString("ErrorNoActiveInternet"), "OK");
            }

            IsBusy = false;
        }
    }
}

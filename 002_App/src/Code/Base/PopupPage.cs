/*
 * Base for Rg.Plugins.Popup pages that adds error reporting, toast messages and localized strings.
 */
using App.Code.Extensions;
using App.Properties;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace App.Code.Base
{
    public class PopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ILogger Logger => DependencyService.Get<ILogManager>().GetLogger();

        internal async Task HandleException(string source, Exception ex)
        {
            // The error goes to App Center first, then to the logger together with its source, and
            // finally to the user as an alert.
            Crashes.TrackError(ex);
            Logger.Error(source + ": " + ex.Message, ex);
            await DisplayAlert(GetResourceString("ErrorTitle"), ex.Message, "OK");
        }

        protected void ShowToastMessage(String message, int duration = 3)
        {
            // Null or empty messages are ignored. The screen density is passed along with the
            // duration.
            if(!String.IsNullOrEmpty(message)) DependencyService.Get<IToastMessage>().Show(message, duration, DeviceDisplay.MainDisplayInfo.Density);
        }

        public String GetResourceString(string name)
        {
            return global::App.Properties.Resources.ResourceManager.GetStringByPlatformCulture(name, Device.RuntimePlatform);
        }
    }
}

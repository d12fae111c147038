/*
 * Base page for the app's screens, adding shared behavior to the Xamarin.Forms ContentPage. The
 * constructor turns on the iOS safe area, hides the navigation back button and takes the
 * ToastMessageProvider from the app's service lookup. That provider shows an optional localized
 * toast when the page appears and is cleared when the page disappears. The page also offers
 * exception reporting with an alert, per-platform lookup of localized resource strings, and simple
 * screen size and orientation checks.
 */
using App.Code.Extensions;
using App.Code.Providers;
using App.Properties;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace App.Code.Base
{
    public class ContentPage : Xamarin.Forms.ContentPage
    {
        #region Internal & private helpers ...

        private ToastMessageProvider _toastMessageProvider;
        /// <summary>
        /// Tracked per page instance, so AppearingToastMessageOnlyOnce suppresses repeats on this
        /// page object only.
        /// </summary>
        private bool shownAppearingToastMessage;

        #endregion


        #region Screen Size

        private const int SmallHeightResolution = 1280;

        #endregion


        #region Lifecycle
        public ContentPage() : base()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasBackButton(this, false);
            _toastMessageProvider = App.GetService<ToastMessageProvider>();
        }

        internal void ShowAppearingToastMessage()
        {
            // Nothing happens while no resource name is set. Otherwise the name is looked up in
            // the platform-specific resources and the text is shown with a duration of 5.
            if (AppearingToastMessageResName != null)
            {
                if(AppearingToastMessageOnlyOnce && shownAppearingToastMessage)
                {
                    return;
                }

                _toastMessageProvider.Show(global::App.Properties.Resources.ResourceManager.GetStringByPlatformCulture(AppearingToastMessageResName, Device.RuntimePlatform), 5);
                shownAppearingToastMessage = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only iOS shows the toast automatically here. On other platforms it appears only when
            // other code calls ShowAppearingToastMessage.
            if (AppSettings.IsiOS)
            {
                ShowAppearingToastMessage();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes pending toasts so they do not stay on screen after leaving this page.
            _toastMessageProvider.Clear();
        }

        public static readonly BindableProperty AppearingToastMessageResNameProperty = BindableProperty.Create(
           propertyName: "AppearingToastMessageResName",
           returnType: typeof(string),
           declaringType: typeof(ContentPage),
           defaultValue: null,
           defaultBindingMode: BindingMode.TwoWay,
           propertyChanged: (obj, oldValue, newValue) =>
           {
           });

        public static readonly BindableProperty AppearingToastMessageOnlyOnceProperty = BindableProperty.Create(
           propertyName: "AppearingToastMessageOnlyOnce",
           returnType: typeof(bool),
           declaringType: typeof(ContentPage),
           defaultValue: null,
           defaultBindingMode: BindingMode.TwoWay,
           propertyChanged: (obj, oldValue, newValue) =>
           {

           });

        public string AppearingToastMessageResName
        {
            get { return (string)GetValue(AppearingToastMessageResNameProperty); }
            set { SetValue(AppearingToastMessageResNameProperty, value); }
        }

        public bool AppearingToastMessageOnlyOnce
        {
            get { return (bool)GetValue(AppearingToastMessageOnlyOnceProperty); }
            set { SetValue(AppearingToastMessageOnlyOnceProperty, value); }
        }
        #endregion

        #region Error handling

        /// <summary>
        /// Resolved through DependencyService on every access.
        /// </summary>
        public ILogger Logger => DependencyService.Get<ILogManager>().GetLogger();

        /// <summary>
        /// The error goes to the app-wide handler first. The exception message is then shown under
        /// the localized ErrorTitle, and the returned task completes when the alert is dismissed.
        /// </summary>
        internal virtual async Task HandleException(string source, Exception ex)
        {
            App.HandleException(source, ex);
            await DisplayAlert(GetResourceString("ErrorTitle"), ex.Message, "OK");
        }

        #endregion

        #region Localization

        public String GetResourceString(string name)
        {
            return global::App.Properties.Resources.ResourceManager.GetStringByPlatformCulture(name, Device.RuntimePlatform);
        }

        #endregion

        #region Device helpers

        public bool IsSmallScreen
        {
            // MainDisplayInfo.Height is in pixels, so a height of 1280 counts as small and 1920 as
            // large. IsSmallScreen and IsLargeScreen are always exact opposites.
            get { return DeviceDisplay.MainDisplayInfo.Height <= SmallHeightResolution; }
        }

        public bool IsLargeScreen
        {
            get { return DeviceDisplay.MainDisplayInfo.Height > SmallHeightResolution; }
        }

        public bool IsLandscape
        {
            get { return DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape; }
        }

        #endregion
    }
}

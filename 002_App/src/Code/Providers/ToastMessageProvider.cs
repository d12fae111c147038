/*
 * Wraps the platform IToastMessage service, which is resolved once through DependencyService. It
 * drops empty messages and suppresses toasts while App.IsShowingErrorActionSheet is set.
 */
using App.Code.Enums;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace App.Code.Providers
{
    public class ToastMessageProvider
    {
        private IToastMessage _toastMessager;
        private readonly ILogger _logger;

        public ToastMessageProvider(ILogger logger)
        {
            _logger = logger;

            _toastMessager = DependencyService.Get<IToastMessage>();
        }

        public void Clear()
        {
            _toastMessager.Clear();
        }

        public void Show(string message, int duration = 3)
        {
            if (!string.IsNullOrEmpty(message) && !App.IsShowingErrorActionSheet)
            {
                // Passes the main display density to the platform service along with the message
                // and duration.
                _toastMessager.Show(message, duration, DeviceDisplay.MainDisplayInfo.Density);
            }
        }

        public void Show(string message, ToastMessageDurationEnum duration)
        {
            // Short maps to 2 and any other value to 5; the plain overload defaults to 3.
            Show(message, duration == ToastMessageDurationEnum.Short ? 2 : 5);
        }
    }
}

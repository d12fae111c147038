using System.Linq;
using System.Resources;
using System.Threading.Tasks;

using App.Code.Localization;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace App.Code.Extensions
{
    public static class ResourceManagerExtensions
    {
        /// <summary>
        /// The string "name_platform" where the resources hold one, else "name", in the culture of the device.
        /// </summary>
        public static string GetStringByPlatformCulture(this ResourceManager resourceManager, string name, string platform)
        {
            var culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            return resourceManager.GetString($"{name}_{platform}", culture) ?? resourceManager.GetString(name, culture);
        }
    }

    public static class ElementExtensions
    {
        public static string GetResourceString(this Element element, string name)
        {
            return Properties.Resources.ResourceManager.GetStringByPlatformCulture(name, Device.RuntimePlatform);
        }
    }

    public static class ApplicationExtensions
    {
        /// <summary>
        /// Device-independent units in pixels of the screen.
        /// </summary>
        public static int GetPixel(this Application application, int dp)
        {
            return (int)(dp * DeviceDisplay.MainDisplayInfo.Density);
        }
    }

    public static class NavigationExtensions
    {
        /// <summary>
        /// Pushes the page unless the top page is already of its type.
        /// </summary>
        public static async Task PushDistinctAsync(this INavigation navigation, Page page)
        {
            if (navigation.NavigationStack.LastOrDefault()?.GetType() != page.GetType())
            {
                await navigation.PushAsync(page);
            }
        }
    }

    public static class PageExtensions
    {
        /// <summary>
        /// Whether the page, or a page that holds it, was pushed as a modal page.
        /// </summary>
        public static bool IsModal(this Page page)
        {
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element is Page modal && page.Navigation.ModalStack.Contains(modal))
                    return true;
            }

            return false;
        }
    }

    public static class DoubleExtensions
    {
        public static bool Between(this double value, double min, double max, bool inclusive)
        {
            return inclusive ? value >= min && value <= max : value > min && value < max;
        }
    }
}

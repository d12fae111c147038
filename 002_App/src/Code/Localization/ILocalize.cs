/*
 * Abstraction over the device's current culture, fetched through the DependencyService.
 */
using System.Globalization;

namespace App.Code.Localization
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}

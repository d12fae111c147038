/*
 * List row for one saved measurement, exposing its name and its creation time formatted for the
 * device culture.
 */
using System.Globalization;
using Xamarin.Forms;

namespace App.Code.Models
{
    public class MeasurementListItem
    {
        public string UniqueId { get; set; }

        public MeasurementModel Measurement { get; set; }

        public string DisplayName
        {
            get
            {
                return Measurement.Name;
            }
        }

        public string DisplayDetails
        {
            get
            {
                // Resolves the culture through the ILocalize dependency service on every read; the
                // "g" pattern gives a short date plus a short time.
                CultureInfo culture = DependencyService.Get<Localization.ILocalize>().GetCurrentCultureInfo();
                return Measurement.DateCreated.ToString("g", culture);
            }
        }

        public string Image { get; set; }
    }
}

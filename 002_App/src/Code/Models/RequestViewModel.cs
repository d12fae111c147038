/*
 * Pairs a measurement with the contact details of an offer request and keeps those details between
 * requests in Application.Current.Properties. The keys are "Request" plus the property name, such
 * as "RequestEmail". SaveStateAsync writes all six details and persists them, and TryRestoreState
 * reads them back.
 */
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Code.Models
{
    /// <summary>
    /// Contact details of an offer request for a measurement. The contact details are kept for the next request.
    /// </summary>
    public class RequestViewModel
    {
        /// <summary>
        /// If this changes, details saved earlier are no longer found.
        /// </summary>
        private const string StateKeyPrefix = "Request";

        public RequestViewModel(MeasurementModel measurement)
        {
            Measurement = measurement;
        }

        public MeasurementModel Measurement { get; }

        public string Company { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Zipcode { get; set; }

        public string City { get; set; }

        /// <summary>
        /// Fills the contact details saved by the last request.
        /// </summary>
        public RequestViewModel TryRestoreState()
        {
            // A missing key or a non-string value sets the property to null, overwriting anything
            // set before.
            Company = Restore(nameof(Company));
            Name = Restore(nameof(Name));
            Email = Restore(nameof(Email));
            Phone = Restore(nameof(Phone));
            Zipcode = Restore(nameof(Zipcode));
            City = Restore(nameof(City));

            // Returns this for chaining, as in new RequestViewModel(m).TryRestoreState().
            return this;
        }

        public async Task SaveStateAsync()
        {
            var properties = Application.Current.Properties;
            properties[StateKeyPrefix + nameof(Company)] = Company;
            properties[StateKeyPrefix + nameof(Name)] = Name;
            properties[StateKeyPrefix + nameof(Email)] = Email;
            properties[StateKeyPrefix + nameof(Phone)] = Phone;
            properties[StateKeyPrefix + nameof(Zipcode)] = Zipcode;
            properties[StateKeyPrefix + nameof(City)] = City;

            // Persists the dictionary now rather than leaving it only in memory.
            await Application.Current.SavePropertiesAsync();
        }

        private static string Restore(string name)
        {
            return Application.Current.Properties.TryGetValue(StateKeyPrefix + name, out var value) ? value as string : null;
        }
    }
}

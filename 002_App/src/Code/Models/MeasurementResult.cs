/*
 * Stores the actual and target values for T60 and A; the derived differences are computed on each
 * read and left out of JSON.
 */
using Newtonsoft.Json;

namespace App.Code.Models
{
    public class MeasurementResult
    {
        public double T60ist { get; set; }
        public double T60soll { get; set; }
        public double Asoll { get; set; }
        public double Aist { get; set; }

        [JsonIgnore]
        public double Adiff
        {
            get
            {
                // Example: Asoll 20 and Aist 12 give 8.
                return this.Asoll - this.Aist;
            }
        }

        [JsonIgnore]
        public double T60diff
        {
            get
            {
                // Gives the actual value as a percentage of the target: T60ist 0.8 and T60soll 0.5
                // give 160; a T60soll of 0 yields infinity or NaN.
                return (this.T60ist / this.T60soll) * 100;
            }
        }
    }
}

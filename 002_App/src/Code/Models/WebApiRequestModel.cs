using System;

namespace App.Code.Models
{
    /// <summary>
    /// Offer request as it is posted to the request web service.
    /// </summary>
    public class WebApiRequestModel
    {
        public string Company { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Zipcode { get; set; }

        public string City { get; set; }

        public WebApiRequestMeasurementModel Measurement { get; set; }
    }

    public class WebApiRequestMeasurementModel
    {
        public string Name { get; set; }

        public DateTime DateCreated { get; set; }

        public MeasurementRoom Room { get; set; }

        public MeasurementResult Result { get; set; }

        /// <summary>
        /// The chart of the measurement as PNG.
        /// </summary>
        public byte[] Image { get; set; }
    }
}

/*
 * Builds the app's models from one another: a list item from a saved measurement file, a page
 * model from a list item, a result from either the measure page or a saved measurement, and a web
 * request from the request view. Both result paths meet in one private method that sets the room
 * values and the target values from AudioMath. Each method fills the instance it is called on and
 * returns it, so calls read like new X().Construct(...).
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using App.Code.Audio;

using Newtonsoft.Json;

namespace App.Code.Models.Extensions
{
    public static class ModelExtensions
    {
        /// <summary>
        /// List item of a saved measurement: "id.rt60m" beside its chart "id.png".
        /// </summary>
        public static MeasurementListItem Construct(this MeasurementListItem item, string measurementFilePath)
        {
            item.UniqueId = Path.GetFileNameWithoutExtension(measurementFilePath);
            // Read and parse errors are not caught here and reach the caller.
            item.Measurement = JsonConvert.DeserializeObject<MeasurementModel>(File.ReadAllText(measurementFilePath));
            item.Image = Path.ChangeExtension(measurementFilePath, ".png");

            return item;
        }

        /// <summary>
        /// This needs item.Measurement and its Room to be set, as the file variant above fills
        /// them.
        /// </summary>
        public static MeasurementPageModel Construct(this MeasurementPageModel model, MeasurementListItem item)
        {
            model.Name = item.Measurement.Name;
            model.UniqueId = item.UniqueId;
            model.Measurement = item.Measurement;
            model.RoomType = item.Measurement.Room.Type;
            model.RoomTypeOfUse = item.Measurement.Room.TypeOfUse;
            model.RoomLength = item.Measurement.Room.Length;
            model.RoomWidth = item.Measurement.Room.Width;
            model.RoomHeight = item.Measurement.Room.Height;

            return model;
        }

        /// <summary>
        /// Result of a new measurement; the measured values follow from the samples when the chart is drawn.
        /// </summary>
        public static ResultViewModel Construct(this ResultViewModel model, MeasurePageModel measure, IEnumerable<float> samples)
        {
            return model.Construct(measure.Height, measure.Length, measure.Width, measure.TypeOfUse, measure.BackgroundNoiseLevel, samples);
        }

        /// <summary>
        /// Result of a saved measurement, computed again from its samples.
        /// </summary>
        public static ResultViewModel Construct(this ResultViewModel model, MeasurementModel measurement)
        {
            var room = measurement.Room;
            return model.Construct(room.Height, room.Length, room.Width, room.TypeOfUse, room.BackgroundNoiseLevel, measurement.RawSamples);
        }

        /// <summary>
        /// Order matters here: Asoll is computed from the Volume and T60soll set just before it.
        /// </summary>
        private static ResultViewModel Construct(this ResultViewModel model, double height, double length, double width, RequirementGroupEnum typeOfUse, double backgroundNoiseLevel, IEnumerable<float> samples)
        {
            model.BackgroundNoiseLevel = backgroundNoiseLevel;
            // Samples must not be null; the sequence is read once into a list here.
            model.RawSamples = samples.ToList();
            model.Volume = AudioMath.V(height, length, width);
            model.T60soll = AudioMath.T(height, length, width, typeOfUse);
            model.Asoll = AudioMath.A(model.Volume, model.T60soll);

            return model;
        }

        /// <summary>
        /// Image is not set here and stays null until a caller fills it.
        /// </summary>
        public static WebApiRequestModel Construct(this WebApiRequestModel request, RequestViewModel model)
        {
            request.Company = model.Company;
            request.Name = model.Name;
            request.Email = model.Email;
            request.Phone = model.Phone;
            request.Zipcode = model.Zipcode;
            request.City = model.City;
            request.Measurement = new WebApiRequestMeasurementModel
            {
                Name = model.Measurement.Name,
                DateCreated = model.Measurement.DateCreated,
                Room = model.Measurement.Room,
                Result = model.Measurement.Result
            };

            return request;
        }
    }
}

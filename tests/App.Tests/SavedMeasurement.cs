using System;
using System.IO;
using System.Linq;
using App.Code.Audio;
using App.Code.Models;
using Newtonsoft.Json;

namespace App.Tests
{
    /// <summary>A measurement as the app saves it: DataPath/Measurements/id.rt60m beside its chart id.png.</summary>
    public static class SavedMeasurement
    {
        /// <summary>
        /// Seeds one saved measurement, as the app would write it, and returns its id so that
        /// callers can open or check the files. The model has a fixed meeting room of 5 x 4 x 3 m.
        /// Its samples are one second of noise whose amplitude falls by 60 dB in rt60 seconds. The
        /// chart file holds only the four PNG signature bytes.
        /// </summary>
        public static string Write(string dataPath, string name, DateTime created, double rt60 = 0.8)
        {
            var id = Guid.NewGuid().ToString("N");
            var folder = Directory.CreateDirectory(Path.Combine(dataPath, "Measurements")).FullName;
            // The fixed seed makes every seeded measurement have the same samples for the same
            // rt60.
            var random = new Random(5);
            var measurement = new MeasurementModel
            {
                Name = name,
                DateCreated = created,
                Room = new MeasurementRoom { Type = "Besprechungsraum", TypeOfUse = RequirementGroupEnum.A3, Length = 5, Width = 4, Height = 3, BackgroundNoiseLevel = 40 },
                RawSamples = Enumerable.Range(0, 44100).Select(i => (float)(0.5 * (random.NextDouble() * 2 - 1) * Math.Exp(-6.9078 * i / 44100.0 / rt60))).ToList()
            };
            File.WriteAllText(Path.Combine(folder, id + ".rt60m"), JsonConvert.SerializeObject(measurement));
            // Only the four PNG signature bytes are written; RequestTests checks that these bytes
            // arrive as the sent chart.
            File.WriteAllBytes(Path.Combine(folder, id + ".png"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            return id;
        }
    }
}

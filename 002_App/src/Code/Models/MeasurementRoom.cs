/*
 * Room data of a measurement: type, requirement group, dimensions and background noise level, all
 * as plain settable values.
 */
using System;
using App.Code.Audio;

namespace App.Code.Models
{
    public class MeasurementRoom
    {
        public string Type { get; set; }

        public RequirementGroupEnum TypeOfUse { get; set; }

        public double Height { get; set; }

        public double Length { get; set; }

        public double Width { get; set; }

        public double BackgroundNoiseLevel { get; set; }
    }
}

/*
 * One measurement: name, creation time, room data, computed result and raw samples. DateCreated
 * defaults to construction time, and Room and Result start as empty instances, so they are
 * non-null on a new model.
 */
using System;
using System.Collections.Generic;

using App.Code.Audio;

using Newtonsoft.Json;

namespace App.Code.Models
{
    public class MeasurementModel
    {
        public string Name { get; set; }

        public DateTime DateCreated { get; set; } = DateTime.Now;

        public MeasurementRoom Room { get; set; } = new MeasurementRoom();

        public MeasurementResult Result { get; set; } = new MeasurementResult();

        public List<float> RawSamples { get; set; }
    }
}

/*
 * Computes the mean level of a WAV stream. It reads every sample frame, keeps the first channel,
 * averages the squared samples and passes that mean power to AudioMath.PdB, then adds the
 * inherited DbOffset. The instance owns the stream and closes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using App.Code.Audio;

using NAudio.Wave;

namespace App.Code
{
    public class AverageDbMeasure : BaseMeasure
    {
        #region Private fields

        private readonly Stream _audioStream;
        private readonly int _sampleRate;

        #endregion // Private fields

        #region Constructor

        public AverageDbMeasure(Stream audioStream, int sampleRate)
        {
            _audioStream = audioStream;
            _sampleRate = sampleRate;
        }

        #endregion // Constructor

        #region BaseMeasure Members

        public override void Dispose()
        {
            _audioStream.Dispose();
        }

        #endregion // BaseMeasure Members

        #region AverageDbMeasure Members

        /// <summary>
        /// Ermittle den durchschnittlichen Pegel in dB
        /// </summary>
        public double GetAverageDb()
        {
            var reader = new WaveFileReader(_audioStream);

            var rawSamples = new List<float>();

            float[] current;
            // Only index 0 of each frame is kept, so on multichannel input the other channels are
            // ignored.
            while ((current = reader.ReadNextSampleFrame()) != null)
                rawSamples.Add(current[0]);

            if (rawSamples.Any())
            {
                var powerSamples = rawSamples.Select(sample => Math.Pow(sample, 2)).ToList();

                // offset to avoid DB = 0
                var offset = 0.000_000_000_000_158_49f;
                // The offset is added to the first power sample only, so after the division it
                // raises the mean by the offset divided by the sample count.
                powerSamples[0] += offset;
                var averagePowerSample = powerSamples.Sum() / rawSamples.Count;

                return AudioMath.PdB(averagePowerSample) + DbOffset;
            }

            // An empty stream returns 0, without DbOffset added.
            return 0;
        }

        #endregion // AverageDbMeasure Members
    }
}

/*
 * Applies a fixed ten-band peaking equalizer to audio samples. Each constructor builds a channel ×
 * band grid of NAudio biquad peaking filters from the static EqualizerBands table, using the given
 * channel count and sample rate. ApplyFilters passes a sample through every band of one channel,
 * in table order. The filters keep internal state between calls, so each channel's samples must
 * arrive in time order.
 */
using NAudio.Dsp;
using NAudio.Wave;
using System.Collections.Generic;
using System.Linq;

namespace App.Code.Audio
{
    public class Equalizer
    {
        /// <summary>
        /// Indexed as [channel row, band]. Rows are zero-based, while ApplyFilters takes a
        /// one-based channel number.
        /// </summary>
        private BiQuadFilter[,] _filters;

        protected BiQuadFilter[,] CreateFilters(int channelCount, int sampleRate)
        {
            var filters = new BiQuadFilter[channelCount, EqualizerBands.Count];

            for (int n = 0; n < EqualizerBands.Count; n++)
            {
                var band = EqualizerBands.ElementAt(n);

                for (int i = 0; i < channelCount; ++i)
                {
                    if (filters[i, n] == null)
                    {
                        // Gain is in dB at the band's center frequency.
                        filters[i, n] = BiQuadFilter.PeakingEQ(sampleRate, band.Frequency, band.Bandwidth, band.Gain);
                    }
                    else
                    {
                        filters[i, n].SetPeakingEq(sampleRate, band.Frequency, band.Bandwidth, band.Gain);
                    }
                }
            }

            return filters;
        }

        public Equalizer(IWaveProvider reader)
        {
            this._filters = this.CreateFilters(reader.WaveFormat.Channels, reader.WaveFormat.SampleRate);
        }

        public Equalizer(WaveFormat format)
        {
            this._filters = this.CreateFilters(format.Channels, format.SampleRate);
        }

        public Equalizer(int channels, int sampleRate)
        {
            this._filters = this.CreateFilters(channels, sampleRate);
        }

        public float ApplyFilters(float sample, int channel)
        {
            for (int n = 0; n < EqualizerBands.Count; n++)
            {
                // Channel 1 uses row 0. Channel 0, or a channel above the count used at
                // construction, falls outside the array.
                sample = _filters[channel - 1, n].Transform(sample);
            }

            return sample;
        }

        public void ApplyFilters(SampleBlock sampleBlock, int channel)
        {
            for (var n = 0; n < sampleBlock.Count; n++)
            {
                // Filters the block in place, overwriting each sample with its filtered value.
                sampleBlock[n] = ApplyFilters(sampleBlock[n], channel);
            }
        }

        /// <summary>
        /// This table is shared by every Equalizer instance. The 1000 Hz band has 0 dB gain and
        /// leaves that frequency unchanged, while the other bands cut or lift by their listed dB.
        /// </summary>
        protected static ICollection<EqualizerBand> EqualizerBands = new EqualizerBand[]
        {
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 31.5f, Gain = -39.52f }, 
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 63f, Gain = -26.21f },
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 125f, Gain = -16.18f },
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 250f, Gain = -8.67f },
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 500f, Gain = -3.25f }, 
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 1000f, Gain = 0f }, 
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 2000f, Gain = 1.2f },
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 4000f, Gain = 0.96f },
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 8000f, Gain = -1.15f },
            new EqualizerBand { Bandwidth = 0.3f, Frequency = 16000f, Gain = -6.71f },
        };
    }

    public class EqualizerBand
    {
        public float Frequency { get; set; }
        public float Gain { get; set; }
        public float Bandwidth { get; set; }
    }
}

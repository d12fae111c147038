/*
 * Continuously measures the microphone level and reports the current, minimum, maximum and average
 * dB values. StartAsync starts an untimed recording and launches a background loop. That loop
 * reads first-channel frames from the recorder's file stream, fills a SampleBlock, runs it through
 * the Equalizer and converts its mean power to dB. StopAsync ends the loop and the recording.
 * ResetAsync stops, clears the statistics, and then either restarts or sends all-null values so
 * listeners can clear their display.
 */
using App.Code.Acoustic;
using Plugin.AudioRecorder;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace App.Code.Audio
{
    public class NoiseLevelMeasure : BaseMeasure
    {
        public delegate void RefreshDbValueEventHandler(double? value, double? minValue, double? maxValue, double? avgValue);
        public event RefreshDbValueEventHandler RefreshDbValue;

        private AudioRecorderService _recorder;
        private RawWaveReader _reader;
        private double _avgValue = 0;
        /// <summary>
        /// These start at opposite extremes so that the first valid block sets both the minimum and
        /// the maximum.
        /// </summary>
        private double _minValue = Double.MaxValue;
        private double _maxValue = Double.MinValue;

        public async Task StartAsync()
        {
            IsRunning = true;

            _recorder = new AudioRecorderService
            {
                StopRecordingAfterTimeout = false,
                StopRecordingOnSilence = false
            };

            await _recorder.StartRecording();
            // Not awaited: StartAsync returns once recording has started, while this loop keeps
            // running.
            Task.Run(() =>
            {
                _reader = new RawWaveReader(_recorder.GetAudioFileStream(), new NAudio.Wave.WaveFormat(_recorder.AudioStreamDetails.SampleRate, _recorder.AudioStreamDetails.BitsPerSample, _recorder.AudioStreamDetails.ChannelCount));
                SampleBlock sampleBlock = new SampleBlock(_recorder.AudioStreamDetails.SampleRate, 200);
                var equalizer = new Equalizer(_reader.WaveFormat);
                // The sum and count live inside the task, so each StartAsync begins a fresh
                // average.
                double dbSum = 0;
                int dbCalls = 0;
                while (IsRunning)
                {
                    if (IsDisposed) return;

                    var sample = _reader.ReadNextSampleFrame();
                    if (sample != null)
                    {
                        sampleBlock.Add(sample[0]);
                        if (sampleBlock.IsFull)
                        {
                            equalizer.ApplyFilters(sampleBlock, 1);
                            var dbValue = AudioMath.PdB(sampleBlock.Select(sample => Math.Pow(sample, 2)).Sum() / sampleBlock.Count);
                            // An all-zero block gives log10(0) = -Infinity. Such blocks are
                            // skipped and do not affect the statistics.
                            if (!Double.IsNaN(dbValue) && !Double.IsInfinity(dbValue))
                            {
                                dbSum = dbSum + dbValue;

                                dbCalls++;
                                if (dbValue < _minValue) _minValue = dbValue;
                                if (dbValue > _maxValue) _maxValue = dbValue;
                                // The average is taken over dB values, not over power. For
                                // example, blocks at -40 and -60 average to -50.
                                _avgValue = dbSum / dbCalls;
                                // The DbOffset shift turns levels of 0 dB or less into a positive
                                // display value. Example: -55 is shown as 45.
                                RefreshDbValue?.Invoke(dbValue + DbOffset, _minValue + DbOffset, _maxValue + DbOffset, _avgValue + DbOffset);
                            }

                            sampleBlock.Clear();
                        }
                    }
                }
            });
        }

        public async Task StopAsync()
        {
            IsRunning = false;
            if (_recorder != null && _recorder.IsRecording)
            {
                await _recorder.StopRecording();
            }
            _reader?.Dispose();
        }

        /// <summary>
        /// base.Dispose runs before the stop. Because this is async void, the caller does not wait
        /// for the stop to finish.
        /// </summary>
        public override async void Dispose()
        {
            base.Dispose();
            await StopAsync();
        }

        public async Task ResetAsync(bool automaticallyStart = true)
        {
            await StopAsync();
            _minValue = Double.MaxValue;
            _maxValue = Double.MinValue;
            _avgValue = 0;
            if (automaticallyStart)
            {
                await StartAsync();
            } else
            {
                this.RefreshDbValue?.Invoke(null, null, null, null);
            }
        }
    }
}

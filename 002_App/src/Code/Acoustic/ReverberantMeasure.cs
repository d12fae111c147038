/*
 * Records one decaying sound event against a known background noise level and hands the collected
 * samples to subscribers. StartAsync starts the recorder, which stops itself after 30 seconds. On
 * a worker task it then reads frames from the recorder's audio file stream, keeps only the first
 * channel, and turns each filled SampleBlock into a mean-power dB value. Collection into Data
 * starts with the first block that is loud enough relative to the background and ends at the first
 * later block that is quiet enough. StopRecording then receives Data, or null when too little was
 * captured or the loop ended another way.
 */
using App.Code.Audio;
using Plugin.AudioRecorder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace App.Code.Acoustic
{
    public class ReverberantMeasure : BaseMeasure
    {
        private const double StartRecordDbOffset = 75;
        private const double StopRecordDbOffset = 95;

        public delegate void StopRecodingEventHandler(ICollection<float> samples);
        public event StopRecodingEventHandler StopRecording;

        public List<float> Data { get; } = new List<float>();


        private readonly double _backgroundNoiseLevel;
        private readonly AudioRecorderService _recorder;
        /// <summary>
        /// Integer division runs first: at 44100 Hz this is 44 × 200 = 8800 samples, about 200 ms.
        /// </summary>
        private int MinSampleCount => _recorder.AudioStreamDetails.SampleRate / 1000 * 200;
        private RawWaveReader _reader;

        public ReverberantMeasure(double backgroundNoiseLevel)
        {
            _backgroundNoiseLevel = backgroundNoiseLevel;

            _recorder = new AudioRecorderService
            {
                StopRecordingAfterTimeout = true,
                TotalAudioTimeout = TimeSpan.FromSeconds(30),
                StopRecordingOnSilence = false
            };
        }

        /// <summary>
        /// This is async void, so callers cannot await the stop. The base Dispose runs first, then
        /// the recording stops and the reader is closed.
        /// </summary>
        public override async void Dispose()
        {
            if (!IsDisposed)
            {
                base.Dispose();
                if (_recorder != null && _recorder.IsRecording)
                {
                    await _recorder.StopRecording();
                }
                _reader?.Dispose();
            }
        }

        internal async Task StartAsync()
        {
            IsRunning = true;
            await _recorder.StartRecording();

            // Because the async lambda is awaited, StartAsync completes only when the read loop
            // returns.
            await Task.Run(async () =>
             {
                 _reader = new RawWaveReader(_recorder.GetAudioFileStream(), new NAudio.Wave.WaveFormat(_recorder.AudioStreamDetails.SampleRate, _recorder.AudioStreamDetails.BitsPerSample, _recorder.AudioStreamDetails.ChannelCount));
                 SampleBlock sampleBlock = new SampleBlock(_recorder.AudioStreamDetails.SampleRate, 12);

                 // when start record, first pulse signal > 75db
                 bool pulseDetected = false;

                 while (IsRunning)
                 {
                     var sample = _reader.ReadNextSampleFrame();
                     if (sample != null)
                     {
                         sampleBlock.Add(sample[0]);
                         if (sampleBlock.IsFull)
                         {
                             // This is the mean of the squared samples expressed in dB. For
                             // samples within -1..1 it is at most 0 dB.
                             var dbValue = AudioMath.PdB(sampleBlock.Select(sample => Math.Pow(sample, 2)).Sum() / sampleBlock.Count);

                             // Example with a background level of 30: collection starts once
                             // dbValue exceeds -45 and ends at the first later block at or below
                             // -65.
                             if (dbValue + StartRecordDbOffset > _backgroundNoiseLevel && !pulseDetected)
                             {
                                 pulseDetected = true;
                             }

                             // when finish record, signal fall greater than 95 db
                             if (dbValue + StopRecordDbOffset <= _backgroundNoiseLevel && pulseDetected)
                             {
                                 IsRunning = false;
                                 pulseDetected = false;
                                 await _recorder.StopRecording();

                                 // Not enough samples recorded, try again
                                 this.StopRecording?.Invoke(this.Data.Count < MinSampleCount ? null : Data);
                                 return;
                             }

                             // Blocks are stored from the triggering block onward. The block that
                             // ends the measurement is not stored.
                             if (pulseDetected)
                             {
                                 Data.AddRange(sampleBlock);
                             }
                             sampleBlock.Clear();
                         }

                     }
                 }

                 // Reached only when IsRunning turned false outside this loop. Subscribers then
                 // get null, the same as for a too-short attempt.
                 this.StopRecording?.Invoke(null);
             });
        }
    }
}

// Stand-in for Plugin.AudioRecorder and the phone's microphone, which cannot be had here. It records at the
// real pace of its sample rate into a growing WAV file: the input is the WAV file named by the setting
// AUDIO_INPUT (mono, 16 bit, played from its start for each recording and looped), or silence when unset.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;

namespace Plugin.AudioRecorder
{
    public class AudioStreamDetails
    {
        public int SampleRate { get; set; }

        public int ChannelCount { get; set; }

        public int BitsPerSample { get; set; }
    }

    public class AudioRecorderService
    {
        readonly object sync = new object();
        string filePath;
        long bytesWritten;
        long dataStart;
        TaskCompletionSource<string> finished;

        public bool StopRecordingAfterTimeout { get; set; } = true;

        public TimeSpan TotalAudioTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// This stub never reads this setting, so recording goes on through silence until
        /// TotalAudioTimeout or StopRecording. Plugin.AudioRecorder stops after a stretch of
        /// silence when it is true.
        /// </summary>
        public bool StopRecordingOnSilence { get; set; } = true;

        public int PreferredSampleRate { get; set; } = 44100;

        public bool IsRecording { get; private set; }

        public AudioStreamDetails AudioStreamDetails { get; private set; }

        public Task<Task<string>> StartRecording()
        {
            AudioStreamDetails = new AudioStreamDetails { SampleRate = PreferredSampleRate, ChannelCount = 1, BitsPerSample = 16 };
            filePath = Path.Combine(Path.GetTempPath(), $"ARS_recording_{Guid.NewGuid():N}.wav");
            bytesWritten = 0;
            finished = new TaskCompletionSource<string>();

            var file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            var writer = new WaveFileWriter(file, new WaveFormat(PreferredSampleRate, 16, 1));
            writer.Flush();
            dataStart = bytesWritten = file.Length;
            IsRecording = true;
            Task.Run(() => Record(writer, file));
            return Task.FromResult(finished.Task);
        }

        void Record(WaveFileWriter writer, FileStream file)
        {
            var input = ReadInput();
            var clock = Stopwatch.StartNew();
            long frames = 0;
            var buffer = new byte[2];
            while (IsRecording)
            {
                var elapsed = clock.Elapsed;
                if (StopRecordingAfterTimeout && elapsed >= TotalAudioTimeout)
                {
                    elapsed = TotalAudioTimeout;
                    IsRecording = false;
                }

                var due = (long)(elapsed.TotalSeconds * PreferredSampleRate);
                for (; frames < due; frames++)
                {
                    var sample = input.Length == 0 ? (short)0 : input[frames % input.Length];
                    buffer[0] = (byte)sample;
                    buffer[1] = (byte)(sample >> 8);
                    writer.Write(buffer, 0, 2);
                }
                writer.Flush();
                lock (sync)
                {
                    bytesWritten = file.Length;
                    Monitor.PulseAll(sync);
                }
                if (IsRecording)
                    Thread.Sleep(10);
            }

            writer.Dispose();
            lock (sync)
                Monitor.PulseAll(sync);
            finished.TrySetResult(filePath);
        }

        static short[] ReadInput()
        {
            var path = Environment.GetEnvironmentVariable("AUDIO_INPUT");
            if (string.IsNullOrEmpty(path))
                return new short[0];

            using (var reader = new WaveFileReader(path))
            {
                if (reader.WaveFormat.Encoding != WaveFormatEncoding.Pcm || reader.WaveFormat.BitsPerSample != 16 || reader.WaveFormat.Channels != 1)
                    throw new InvalidDataException("AUDIO_INPUT must be a mono 16 bit PCM WAV file: " + path);

                var bytes = new byte[reader.Length];
                var read = reader.Read(bytes, 0, bytes.Length);
                var samples = new short[read / 2];
                Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 2);
                return samples;
            }
        }

        public async Task StopRecording(bool continueProcessing = true)
        {
            IsRecording = false;
            if (finished != null)
                await finished.Task.ConfigureAwait(false);
        }

        /// <summary>While recording, the live samples without the WAV header, where a read at the end waits for the
        /// next samples; after recording, the whole WAV file.</summary>
        public Stream GetAudioFileStream()
        {
            var file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            if (IsRecording)
                file.Position = dataStart;
            return new RecordingStream(this, file);
        }

        class RecordingStream : Stream
        {
            readonly AudioRecorderService recorder;
            readonly FileStream file;

            public RecordingStream(AudioRecorderService recorder, FileStream file)
            {
                this.recorder = recorder;
                this.file = file;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                lock (recorder.sync)
                {
                    while (recorder.IsRecording && recorder.bytesWritten < file.Position + count)
                        Monitor.Wait(recorder.sync, 100);
                }
                return file.Read(buffer, offset, count);
            }

            public override bool CanRead => true;
            public override bool CanSeek => true;
            public override bool CanWrite => false;
            public override long Length => file.Length;
            public override long Position { get => file.Position; set => file.Position = value; }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => file.Seek(offset, origin);
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    file.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}

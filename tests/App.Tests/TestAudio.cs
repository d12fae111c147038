using System;
using System.IO;
using NAudio.Wave;

namespace App.Tests
{
    /// <summary>Microphone input made for the tests: mono 16 bit WAV files at 44.1 kHz.</summary>
    public static class TestAudio
    {
        const int Rate = 44100;

        public static string Tone(double amplitude, double seconds = 2, double frequency = 1000) =>
            Write(i => amplitude * Math.Sin(2 * Math.PI * frequency * i / Rate), seconds);

        /// <summary>Quiet noise, then a burst that decays exponentially with the given RT60, then quiet noise.</summary>
        public static string Decay(double rt60, double quietSeconds = 3, double noise = 0.001)
        {
            var random = new Random(7);
            double Gauss() => Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
            var start = (int)(quietSeconds * Rate);
            return Write(i => noise * Gauss() + (i < start ? 0 : 0.5 * Math.Exp(-6.9078 * (i - start) / Rate / rt60) * Gauss()), quietSeconds + rt60 * 1.2 + 3);
        }

        static string Write(Func<int, double> sample, double seconds)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("audio").FullName, "input.wav");
            using var writer = new WaveFileWriter(path, new WaveFormat(Rate, 16, 1));
            for (var i = 0; i < (int)(seconds * Rate); i++)
                writer.WriteSample((float)Math.Clamp(sample(i), -1, 1));
            return path;
        }
    }
}

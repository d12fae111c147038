/*
 * Turns a recording into a decay chart. The samples are cut into 10 ms blocks, each block's mean
 * square becomes a level, a line is fitted from the loudest block onward, and its slope gives the
 * reverberation time. Draw sets ReverberationTime before drawing, so the property stays 0 until
 * Draw has run. The chart shows the level curve, the fitted line and a dashed line at the
 * background noise. The paints belong to the drawer and are freed by Dispose, while the canvas
 * stays the caller's.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SkiaSharp;

namespace App.Code.Audio
{
    public class ReverberationChartDrawerArgs
    {
        public SKCanvas Canvas { get; set; }

        /// <summary>
        /// Background noise level on the app's dB scale (power in dB plus BaseMeasure.DbOffset).
        /// </summary>
        public double BackgroundNoiseLevel { get; set; }

        /// <summary>
        /// Null is read as no samples: only the noise line is drawn and the time is 0.
        /// </summary>
        public IList<float> Samples { get; set; }

        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }
    }

    /// <summary>
    /// Draws the level of a recorded decay and works out its reverberation time: the fall of a least-squares
    /// line through the block levels from the loudest block to the end, extended to 60 dB.
    /// </summary>
    public class ReverberationChartDrawer : IDisposable
    {
        /// <summary>
        /// The recorder's sample rate; the samples are stored without it.
        /// </summary>
        public const int SampleRate = 44100;

        private const int BlockMilliseconds = 10;

        private readonly ReverberationChartDrawerArgs _args;
        private readonly SKPaint _levelPaint = new SKPaint { Color = SKColors.Gray, StrokeWidth = 2, Style = SKPaintStyle.Stroke, IsAntialias = true };
        private readonly SKPaint _fitPaint = new SKPaint { Color = new SKColor(0xF3, 0x23, 0x00), StrokeWidth = 3, Style = SKPaintStyle.Stroke, IsAntialias = true };
        private readonly SKPaint _noisePaint = new SKPaint { Color = SKColors.SteelBlue, StrokeWidth = 2, Style = SKPaintStyle.Stroke, PathEffect = SKPathEffect.CreateDash(new float[] { 10, 6 }, 0) };

        public ReverberationChartDrawer(ReverberationChartDrawerArgs args)
        {
            _args = args;
        }

        /// <summary>
        /// Reverberation time (T60) in seconds; 0 when the levels do not fall.
        /// </summary>
        public double ReverberationTime { get; private set; }

        public void Draw()
        {
            // 44100 * 10 / 1000 gives 441 samples per block.
            var blockSize = SampleRate * BlockMilliseconds / 1000;
            var samples = _args.Samples ?? new List<float>();
            var levels = new List<double>();
            // A short tail is dropped, so 1000 samples give two blocks (882 samples) and 118 go
            // unused.
            for (var start = 0; start + blockSize <= samples.Count; start += blockSize)
            {
                double sumOfSquares = 0;
                for (var i = start; i < start + blockSize; i++)
                    sumOfSquares += (double)samples[i] * samples[i];
                levels.Add(AudioMath.PdB(sumOfSquares / blockSize) + BaseMeasure.DbOffset);
            }

            // Times are block centres, so block 0 sits at 0.005 s; infinite or NaN levels are
            // dropped, but the remaining points keep their times.
            var points = levels
                .Select((level, index) => new { Time = (index + 0.5) * BlockMilliseconds / 1000.0, Level = level })
                .Where(point => !double.IsInfinity(point.Level) && !double.IsNaN(point.Level))
                .ToList();
            var maxLevel = points.Count > 0 ? points.Max(point => point.Level) : double.NaN;
            // When several blocks share the maximum, the first of them starts the decay.
            var loudest = points.Count > 0 ? points.FindIndex(point => point.Level == maxLevel) : 0;
            var decay = points.Skip(loudest).ToList();

            double slope = 0, intercept = 0;
            if (decay.Count >= 2)
            {
                var meanTime = decay.Average(point => point.Time);
                var meanLevel = decay.Average(point => point.Level);
                // This is the least-squares slope in dB per second; the decay points have distinct
                // times, so the divisor is above 0.
                slope = decay.Sum(point => (point.Time - meanTime) * (point.Level - meanLevel)) / decay.Sum(point => Math.Pow(point.Time - meanTime, 2));
                intercept = meanLevel - slope * meanTime;
            }
            // A fall of 120 dB/s gives 60 / 120 = 0.5 s, and a flat or rising line gives 0.
            ReverberationTime = slope < 0 ? -60 / slope : 0;

            var canvas = _args.Canvas;
            // Every block counts here, dropped levels too, so the x axis spans the whole
            // recording; the floor avoids dividing by zero.
            var duration = Math.Max(levels.Count * BlockMilliseconds / 1000.0, 0.001);
            var top = points.Count > 0 ? maxLevel + 5 : _args.BackgroundNoiseLevel + 60;
            // The range runs from 5 dB above the loudest level to 5 dB below the lower of the
            // noise and the quietest level; with no points it runs from noise + 60 down to noise -
            // 5.
            var bottom = Math.Min(_args.BackgroundNoiseLevel, points.Count > 0 ? points.Min(point => point.Level) : _args.BackgroundNoiseLevel) - 5;
            float X(double time) => (float)(time / duration * _args.ImageWidth);
            // Screen y grows downward, so top maps to 0 and bottom to ImageHeight.
            float Y(double level) => (float)((top - level) / (top - bottom) * _args.ImageHeight);

            using (var path = new SKPath())
            {
                for (var i = 0; i < points.Count; i++)
                {
                    if (i == 0)
                        path.MoveTo(X(points[i].Time), Y(points[i].Level));
                    else
                        path.LineTo(X(points[i].Time), Y(points[i].Level));
                }
                canvas.DrawPath(path, _levelPaint);
            }

            if (decay.Count >= 2)
            {
                var first = decay.First().Time;
                var last = decay.Last().Time;
                // The fit line covers only the decay, from the loudest block to the last.
                canvas.DrawLine(X(first), Y(intercept + slope * first), X(last), Y(intercept + slope * last), _fitPaint);
            }

            canvas.DrawLine(0, Y(_args.BackgroundNoiseLevel), _args.ImageWidth, Y(_args.BackgroundNoiseLevel), _noisePaint);
        }

        public void Dispose()
        {
            _levelPaint.Dispose();
            _fitPaint.Dispose();
            _noisePaint.Dispose();
        }
    }
}

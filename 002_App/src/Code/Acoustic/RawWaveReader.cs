/*
 * Turns a raw audio byte stream with a known WaveFormat into float samples, one frame at a time,
 * with one value per channel. The constructor wraps the given stream in an NAudio
 * RawSourceWaveStream. ReadNextSampleFrame pulls exactly one interleaved frame from that wrapper
 * and scales each integer sample into roughly -1..1, or passes IEEE floats through unchanged.
 * Dispose releases both the wrapper and the source stream, and reads after that return null.
 */
using Microsoft.AppCenter.Crashes;
using NAudio.Wave;
using System;
using System.IO;

namespace App.Code.Acoustic
{
    public class RawWaveReader : IDisposable
    {
        private readonly Stream sourceStream;
        private readonly RawSourceWaveStream waveStream;

        public WaveFormat WaveFormat { get; }

        public RawWaveReader(Stream stream, WaveFormat format)
        {
            sourceStream = stream;
            WaveFormat = format;
            waveStream = new RawSourceWaveStream(stream, format);
        }

        /// <summary>
        /// The setter is public, and setting this to true has the same effect on
        /// ReadNextSampleFrame and Dispose as disposing.
        /// </summary>
        public bool IsDisposed { get; set; }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                waveStream?.Dispose();
                sourceStream?.Dispose();
            }

            IsDisposed = true;
        }

        public float[] ReadNextSampleFrame()
        {
            if (IsDisposed)
            {
                return null;
            }

            float[] result;
            switch (WaveFormat.Encoding)
            {
                case WaveFormatEncoding.Pcm:
                case WaveFormatEncoding.Extensible:
                case WaveFormatEncoding.IeeeFloat:

                    result = new float[WaveFormat.Channels];
                    // Bytes per frame: 2 channels at 16 bits give 2 × (16 / 8) = 4 bytes, with
                    // each channel's bytes following the previous channel's in this order.
                    var blockSize = WaveFormat.Channels * (WaveFormat.BitsPerSample / 8);
                    var sourceBuffer = new byte[blockSize];

                    int bytesRead = waveStream.Read(sourceBuffer, 0, blockSize);
                    // Zero bytes means nothing is left to read right now, which is reported as
                    // null. A partial frame is treated as corrupt data instead.
                    if (bytesRead == 0)
                    {
                        return null;
                    }
                    if (bytesRead < blockSize)
                    {
                        throw new InvalidDataException("Unexpected end of file");
                    }

                    var pos = 0;
                    for (var i = 0; i < WaveFormat.Channels; i++)
                    {
                        if (WaveFormat.BitsPerSample == 16)
                        {
                            // -32768 maps to exactly -1.0, and 32767 maps to just under 1.0.
                            result[i] = BitConverter.ToInt16(sourceBuffer, pos) / 32768f;
                            pos += 2;
                        }
                        else if (WaveFormat.BitsPerSample == 24)
                        {
                            // The 24-bit sample is little-endian, and casting the top byte to
                            // sbyte sign-extends it. For example, bytes 00 00 80 give -8388608,
                            // which divides to -1.0.
                            result[i] = (((sbyte)sourceBuffer[pos + 2] << 16) | (sourceBuffer[pos + 1] << 8) | sourceBuffer[pos]) / 8388608f;
                            pos += 3;
                        }
                        else if (WaveFormat.BitsPerSample == 32 && WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat)
                        {
                            result[i] = BitConverter.ToSingle(sourceBuffer, pos);
                            pos += 4;
                        }
                        else if (WaveFormat.BitsPerSample == 32)
                        {
                            result[i] = BitConverter.ToInt32(sourceBuffer, pos) / (float)Int32.MaxValue;
                            pos += 4;
                        }
                        else
                        {
                            throw new InvalidOperationException("Unsupported bit depth");
                        }
                    }

                    break;
                default:
                    throw new InvalidOperationException("Only 16, 24 or 32 bit PCM or IEEE float audio data supported");
            }

            return result;
        }
    }
}

using System.Collections.Generic;

namespace App.Code.Audio
{
    /// <summary>
    /// Samples of one block of the given length in milliseconds.
    /// </summary>
    public class SampleBlock : List<float>
    {
        private readonly int _size;

        public SampleBlock(int sampleRate, int milliseconds)
            : base(sampleRate * milliseconds / 1000)
        {
            _size = sampleRate * milliseconds / 1000;
        }

        public bool IsFull => Count >= _size;
    }
}

using System;
using System.Linq;

namespace App.Code.Audio
{
    /// <summary>
    /// Some specific methods for audio calculations. 
    /// source: https://riptutorial.com/Download/audio.pdf
    /// source: http://www.bauklinische-richtlinien.de/latex/1-18.htm
    /// </summary>
    public static class AudioMath
    {
        /// <summary>
        /// Sabine constant in T = 0.163 * V / A, with V in m³ and A in m².
        /// </summary>
        public const double AbsorptionFactor = 0.163;
        public const int PowerRatio = 10;
        public const int AmplitudeRatio = 20;

        /// <summary>
        /// The power expressed in dB is calculated from the quotient of the actual power divided by the reference power
        /// </summary>
        /// <param name="power">The power</param>
        /// <returns>The power in decibels (dB)</returns>
        public static double PdB(double power)
        {
            // Example: a power of 0.01 gives -20 dB. Zero gives negative infinity, and a negative
            // value gives NaN.
            return PowerRatio * Math.Log10(power);
        }

        /// <summary>
        /// The amplitude expressed in dB is calculated from the quotient of the actual amplitude divided by the reference amplitude 
        /// </summary>
        /// <param name="amplitude">The amplitude</param>
        /// <returns>The amplitude in decibels (dB)</returns> 
        public static double AdB(double amplitude)
        {
            // Uses a factor of 20 because power goes with the square of amplitude. Example: 0.1
            // gives -20 dB.
            return AmplitudeRatio * Math.Log10(amplitude);
        }

        /// <summary>
        /// The volume is calculated from height * length * depth if the space is a cube or a cuboid.
        /// </summary>
        /// <param name="height">height of room in m</param>
        /// <param name="length">length of room in m</param>
        /// <param name="width">width of room in m</param>
        /// <returns>The volumne expressed in cubic metres (m³)</returns>
        public static double V(double height, double length, double width)
        {
            return height * length * width;
        }

        /// <summary>
        /// Calculation of absorption area related on absorption factor.
        /// </summary>
        /// <param name="volumne">Room volumne expressed in cubic metres (m³)</param>
        /// <param name="t">Reverberation time in seconds (s)</param>
        /// <returns>Absorption area</returns>
        public static double A(double volumne, double t)
        {
            // Sabine formula solved for A. Example: 100 m³ and 0.8 s give 20.375 m². A t of zero
            // gives infinity.
            return AbsorptionFactor * volumne / t;
        }

        /// <summary>
        /// Calculates the Sabine replay value for the requirement groups A1-A5, B2-B5
        /// </summary>
        /// <param name="height">height of room in m</param>
        /// <param name="length">length of room in m</param>
        /// <param name="width">width of room in m</param>
        /// <param name="typeOfUse">Requirements for acoustic quality</param>
        /// <returns>Sabine reverberation tome expressed in seconds</returns>
        public static double T(double height, double length, double width, RequirementGroupEnum typeOfUse)
        {
            // Example: 3 × 10 × 8 gives 240 m³. For A1 that is 0.45 * 2.380 + 0.07 ≈ 1.141 s.
            var volumne = V(height, length, width);

            switch (typeOfUse)
            {
                // The A targets grow with log10 of the volume, so a volume of zero or less gives
                // no usable value.
                case RequirementGroupEnum.A1: return 0.45 * Math.Log10(volumne) + 0.07;
                case RequirementGroupEnum.A2: return 0.37 * Math.Log10(volumne) - 0.14;
                case RequirementGroupEnum.A3: return 0.32 * Math.Log10(volumne) - 0.17;
                case RequirementGroupEnum.A4: return 0.26 * Math.Log10(volumne) - 0.14;
                case RequirementGroupEnum.A5: return 0.75 * Math.Log10(volumne) - 1;

                case RequirementGroupEnum.B2:
                    // The volume cancels out of the B formulas. For height ≤ 2.5 the result is
                    // 0.163 / 0.15 ≈ 1.087 s. Above that it is 0.163 * 9.49 * ln(height), so 3 m
                    // gives ≈ 1.699 s. A volume of zero gives NaN.
                    if (height <= 2.5) return volumne / (0.15 * volumne / AbsorptionFactor);
                    else return volumne / (Math.Pow(9.49 * Math.Log(height), -1) * volumne / AbsorptionFactor);
                case RequirementGroupEnum.B3:
                    if (height <= 2.5) return volumne / (0.20 * volumne / AbsorptionFactor);
                    else return volumne / (Math.Pow(7.82 * Math.Log(height), -1) * volumne / AbsorptionFactor);
                case RequirementGroupEnum.B4:
                    if (height <= 2.5) return volumne / (0.25 * volumne / AbsorptionFactor);
                    else return volumne / (Math.Pow(6.82 * Math.Log(height), -1) * volumne / AbsorptionFactor);
                case RequirementGroupEnum.B5:
                    if (height <= 2.5) return volumne / (0.30 * volumne / AbsorptionFactor);
                    else return volumne / (Math.Pow(6.16 * Math.Log(height), -1) * volumne / AbsorptionFactor);
            }

            // Any group value not handled above throws.
            throw new Exception("Type of use '" + typeOfUse.ToString("G") + "' not implemented");
        }
    }
}

/*
 * Bindable sound-level readout holding the current, minimum, maximum and average values, plus a
 * reference text, a reference image and a start/stop caption. Each numeric setter raises
 * PropertyChanged for both the raw value and its Display string, so a view bound only to the text
 * still refreshes. The Display strings add UserSettings.DbOffset at read time and fall back to
 * "--" while a value is null, so the stored values never include the offset.
 */
using App.Code.Extensions;
using App.Properties;
using System.ComponentModel;
using Xamarin.Forms;

namespace App.Code.Models
{
    public class NoiseLevelPageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        double? _value;

        public double? Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayValue)));
            }
        }

        /// <summary>
        /// The offset is added on every read, and N0 rounds to a whole number with the current
        /// culture's group separator. For example, Value 42.6 with an offset of 3 gives 45.6 and
        /// displays "46".
        /// </summary>
        public string DisplayValue => Value != null ? $"{(Value + UserSettings.DbOffset):N0}" : "--";

        double? _minValue;

        public double? MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MinValue)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayMinValue)));
            }
        }

        /// <summary>
        /// Follows the same offset and "--" rule as DisplayValue; for example, MinValue 30.4 with
        /// an offset of 0 shows "30".
        /// </summary>
        public string DisplayMinValue => MinValue != null ? $"{MinValue + UserSettings.DbOffset:N0}" : "--";

        double? _maxValue;

        public double? MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MaxValue)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayMaxValue)));
            }
        }

        public string DisplayMaxValue => MaxValue != null ? $"{MaxValue + UserSettings.DbOffset:N0}" : "--";

        double? _avgValue;

        public double? AvgValue
        {
            get
            {
                return _avgValue;
            }
            set
            {
                _avgValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AvgValue)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayAvgValue)));
            }
        }

        public string DisplayAvgValue => AvgValue != null ? $"{AvgValue + UserSettings.DbOffset:N0}" : "--";

        string _referenceNoiseLevelText;

        public string ReferenceNoiseLevelText
        {
            get { return _referenceNoiseLevelText; }
            set
            {
                _referenceNoiseLevelText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ReferenceNoiseLevelText)));
            }
        }

        /// <summary>
        /// Relative image path that is shown until code assigns another reference image.
        /// </summary>
        string _referenceNoiseLevelImage = "Images/NoiseLevelRefTickingClock.jpg";

        public string ReferenceNoiseLevelImage
        {
            get { return _referenceNoiseLevelImage; }
            set
            {
                _referenceNoiseLevelImage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ReferenceNoiseLevelImage)));
            }
        }

        /// <summary>
        /// Read from the localized resources once, when the object is constructed, so the caption
        /// starts as the stop text and stays in that language until the setter runs.
        /// </summary>
        string _startStopButtonText = Resources.ResourceManager.GetStringByPlatformCulture("StopButtonText", Device.RuntimePlatform);

        public string StartStopButtonText
        {
            get { return _startStopButtonText; }
            set
            {
                _startStopButtonText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StartStopButtonText)));
            }
        }
    }
}

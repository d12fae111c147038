/*
 * Bindable state for a measuring screen: the room type, usage group, dimensions and background
 * noise level are plain properties, and the button and activity-indicator flags notify bound
 * views. Each flag setter raises PropertyChanged on every assignment, even when the value has not
 * changed. The dimension labels are built again on every read.
 */
using App.Code.Audio;
using App.Code.Extensions;
using App.Code.Localization;
using App.Properties;
using System.ComponentModel;
using Xamarin.Forms;

namespace App.Code.Models
{
    public class MeasurePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Type { get; set; }

        public RequirementGroupEnum TypeOfUse { get; set; }

        /// <summary>
        /// Length, Width and Height raise no change notification, so their Display counterparts
        /// show a new value only when a view reads them again.
        /// </summary>
        public double Length { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double BackgroundNoiseLevel { get; set; }

        bool _measureButtonVisible;
        public bool MeasureButtonVisible
        {
            get { return _measureButtonVisible; }
            set
            {
                _measureButtonVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MeasureButtonVisible)));
            }
        }

        bool _measureButtonEnabled;
        public bool MeasureButtonEnabled
        {
            get { return _measureButtonEnabled; }
            set
            {
                _measureButtonEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MeasureButtonEnabled)));
            }
        }

        /// <summary>
        /// Starts true, so calibration is available before any code sets it, while both
        /// measure-button flags start false.
        /// </summary>
        bool _calibrateButtonEnabled = true;

        public bool CalibrateButtonEnabled
        {
            get { return _calibrateButtonEnabled; }
            set
            {
                _calibrateButtonEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CalibrateButtonEnabled)));
            }
        }

        /// <summary>
        /// Joins a localized label, looked up by key and runtime platform, with the value to one
        /// decimal place in the culture from the ILocalize service. For example, Length 4.27 gives
        /// "4.3 m" after the label, or "4,3 m" under a culture that uses a decimal comma.
        /// </summary>
        public string DisplayLength => $"{Resources.ResourceManager.GetStringByPlatformCulture("MeasureLength", Device.RuntimePlatform)}: {Length.ToString("F1", DependencyService.Get<ILocalize>().GetCurrentCultureInfo())} m";

        public string DisplayWidth => $"{Resources.ResourceManager.GetStringByPlatformCulture("MeasureWidth", Device.RuntimePlatform)}: {Width.ToString("F1", DependencyService.Get<ILocalize>().GetCurrentCultureInfo())} m";

        public string DisplayHeight => $"{Resources.ResourceManager.GetStringByPlatformCulture("MeasureHeight", Device.RuntimePlatform)}: {Height.ToString("F1", DependencyService.Get<ILocalize>().GetCurrentCultureInfo())} m";

        bool _measuringIndicatorIsRunning;

        public bool MeasuringIndicatorIsRunning
        {
            get { return _measuringIndicatorIsRunning; }
            set
            {
                _measuringIndicatorIsRunning = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MeasuringIndicatorIsRunning)));
            }
        }
    }
}

/*
 * Measures ambient noise through the microphone and shows the current, minimum, maximum and
 * average dB values, plus a reference sound text and image for the current level. The measure
 * object pushes each reading into RefreshDbValue, which throttles how often the bound model
 * changes. OnAppearing makes sure microphone permission is granted before starting a run. Each
 * start arms a one-shot timeout that stops only the run it belongs to. The start/stop button
 * records a manual stop, so that coming back to the page does not restart measuring against the
 * user's choice.
 */
using App.Code;
using App.Code.Audio;
using App.Code.Extensions;
using App.Code.Models;
using App.Code.Providers;
using App.Pages;
using App.Properties;
using App.Views;
using Rensatia.Acoustic.App.Code.Controls;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Button = Rensatia.Acoustic.App.Code.Controls.Button;
using Label = Xamarin.Forms.Label;

namespace App.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoiseLevelPage : Code.Base.ContentPage
    {
        #region Services

        private ToastMessageProvider _toastMessageProvider;

        #endregion Services

        #region Fields

        private NoiseLevelMeasure _measure = new NoiseLevelMeasure();
        /// <summary>
        /// Adjacent ranges share their endpoints, so a value such as 20 can match two entries and
        /// FirstOrDefault takes the one enumerated first, which is why the order matters.
        /// </summary>
        private Dictionary<Tuple<double, double>, string> _noiseLevelReferences = new Dictionary<Tuple<double, double>, string>
        {
            //values must be ordered
            { new Tuple<double, double>(double.MinValue, 20), "Breathing" },
            { new Tuple<double, double>(20, 30), "TickingClock" },
            { new Tuple<double, double>(30, 40), "Whisper" },
            { new Tuple<double, double>(40, 50), "Bird" },
            { new Tuple<double, double>(50, 55), "Printer" },
            { new Tuple<double, double>(55, 60), "Rain" },
            { new Tuple<double, double>(60, 75), "Office" },
            { new Tuple<double, double>(75, 80), "Baby" },
            { new Tuple<double, double>(80, 85), "Traffic" },
            { new Tuple<double, double>(85, 90), "Scooter" },
            { new Tuple<double, double>(90, 100), "Highway" },
            { new Tuple<double, double>(100, 110), "Subway" },
            { new Tuple<double, double>(110, 120), "Jackhammer" },
            { new Tuple<double, double>(120, double.MaxValue), "Rocket" }
        };

        /// <summary>
        /// Identifies the latest run, so timeout timers left over from earlier starts can tell they
        /// are stale.
        /// </summary>
        private Guid currentMeasureRunId;
        /// <summary>
        /// Both counters start at -1 so the first reading brings them to 0 and is shown at once.
        /// </summary>
        private int updateReferenceNoiseLevelLabelCounter = -1;
        private int refreshValueCounter = -1; //to slow down number changes

        /// <summary>
        /// Set only by the start/stop button; it keeps OnAppearing from restarting a stopped
        /// measure and is passed on to ResetAsync.
        /// </summary>
        private bool manuallyStopped;

        #endregion Fields

        #region Constructor

        public NoiseLevelPage()
        {
            InitializeComponent();

            BindingContext = new NoiseLevelPageModel();
            _toastMessageProvider = App.GetService<ToastMessageProvider>();

            //init noise level measure with refresh callback
            _measure = new NoiseLevelMeasure();
            // The page and the measure are linked only through this subscription; readings arrive
            // here until the measure stops.
            _measure.RefreshDbValue += RefreshDbValue;
        }

        #endregion Constructor

        #region Callbacks

        /// <summary>
        /// Called when a noise level has to be refreshed
        /// </summary>
        /// <param name="value">Current value in dB</param>
        private void RefreshDbValue(double? value, double? minValue, double? maxValue, double? avgValue)
        {
            updateReferenceNoiseLevelLabelCounter++;
            refreshValueCounter++;

            // Trace: the first reading moves the counter from -1 to 0 and updates, readings 1 and
            // 2 are skipped, and 3 updates and resets to 0, so after the first reading only every
            // third one shows. A null value always passes, so a cleared reading appears at once.
            if (refreshValueCounter == 0 || refreshValueCounter > 2 || value == null)
            {
                Model.Value = value;
                Model.MinValue = minValue;
                Model.MaxValue = maxValue;
                Model.AvgValue = avgValue;
                refreshValueCounter = 0;
            }

            // Same scheme with a larger gap: after the first reading, the label changes on every
            // sixth reading.
            if (updateReferenceNoiseLevelLabelCounter == 0 || updateReferenceNoiseLevelLabelCounter > 5)
            {
                // A null reading becomes 0 here, which falls in the lowest range.
                updateReferenceNoiseLevelLabel(value.GetValueOrDefault());
                updateReferenceNoiseLevelLabelCounter = 0;
            }
        }

        #endregion Callbacks

        #region Private Methods

        /// <summary>
        /// Updates the reference noise level text
        /// </summary>
        /// <param name="value">The actual measured noise level value</param>
        private void updateReferenceNoiseLevelLabel(double value)
        {
            //find reference noise level whose range contains the measured noise level
            var referenceNoiseLevel = _noiseLevelReferences.FirstOrDefault(nlref => value.Between(nlref.Key.Item1, nlref.Key.Item2, true));

            // The matched entry's name builds both the localized text key and the image path, so
            // every name needs a matching resource and image.
            string noiseLevelRefText =
                Properties.Resources.ResourceManager.GetStringByPlatformCulture("NoiseLevelRef-" + referenceNoiseLevel.Value, Device.RuntimePlatform);
            Model.ReferenceNoiseLevelText = noiseLevelRefText;
            Model.ReferenceNoiseLevelImage = $"Images/NoiseLevelRef{referenceNoiseLevel.Value}.jpg";
        }

        #endregion Private Methods

        #region Overrides

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Checks first and asks only if not granted. A grant from the request loops back to
            // the check and starts measuring; a refusal shows an alert and stops trying.
            while (true)
            {
                var result = await Permissions.CheckStatusAsync<Permissions.Microphone>();
                if (result == PermissionStatus.Granted)
                {
                    if (!manuallyStopped)
                    {
                        StartMeasure();
                    }
                    break;
                }

                result = await Permissions.RequestAsync<Permissions.Microphone>();
                if (result != PermissionStatus.Granted)
                {
                    await DisplayAlert(GetResourceString("TitlePermission"), GetResourceString("ErrorPermissionMicrophone"), "OK");
                    break;
                }
            }

            // Only on the very first start, the calibration popup opens once and the start time is
            // stored so it does not open again.
            if (!AppSettings.FirstTimeStart.HasValue)
            {
                CalibrateButton_Clicked(null, null);
                AppSettings.FirstTimeStart = DateTime.Now;
            }
        }

        public async void StartMeasure(bool showToastMessage = false)
        {
            var newMeasureRunId = Guid.NewGuid();

            //start timer that stops measure after a while
            Device.StartTimer(TimeSpan.FromMinutes(AppSettings.NoiseLevelMeasureTimeout), () =>
            {
                // If Start was pressed again before this fires, the ids differ and the newer run
                // keeps going.
                if (newMeasureRunId == currentMeasureRunId)
                {
                    StopMeasure(true);
                }
                return false;
            });
            // Set before the measure starts, so this run's timer is the one that matches.
            currentMeasureRunId = newMeasureRunId;

            //start measure
            Model.StartStopButtonText = GetResourceString("StopButtonText");

            await _measure.StartAsync();

            if (showToastMessage)
            {
                _toastMessageProvider.Show(GetResourceString("NoiseLevelMeasureStarted"), Code.Enums.ToastMessageDurationEnum.Short);
            }
        }

        public async void StopMeasure(bool showToastMessage = false)
        {
            //stop measuring
            Model.StartStopButtonText = GetResourceString("StartButtonText");

            await _measure.StopAsync();

            if (showToastMessage)
            {
                _toastMessageProvider.Show(GetResourceString("NoiseLevelMeasureStopped"), Code.Enums.ToastMessageDurationEnum.Short);
            }
        }

        public async void CalibrateButton_Clicked(object sender, EventArgs e)
        {
            // IsBusy blocks repeated taps while the popup is being pushed.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            await PopupNavigation.Instance.PushAsync(new CalibrateView(new CalibrateViewModel(Model)));
            IsBusy = false;
        }

        private async void ResetButton_Clicked(object sender, EventArgs e)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            // Tells the reset whether measuring should go on, which is the case unless the user
            // stopped it.
            await _measure.ResetAsync(!manuallyStopped);
            IsBusy = false;

            _toastMessageProvider.Show(GetResourceString("NoiseLevelMeasureResetted"), Code.Enums.ToastMessageDurationEnum.Short);
        }

        public void StartStopButton_Clicked(object sender, EventArgs e)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            // Start and stop are async void and are not awaited here, so IsBusy is cleared while
            // they may still be running.
            if (_measure.IsRunning)
            {
                StopMeasure(true);
                manuallyStopped = true;
            }
            else
            {
                StartMeasure(true);
                manuallyStopped = false;
            }

            IsBusy = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Stops without a toast. manuallyStopped is left as it is, so a later OnAppearing
            // restarts unless the user had stopped it.
            StopMeasure();
        }

        #endregion Overrides

        #region Properties

        /// <summary>
        /// Get binding context
        /// </summary>
        internal NoiseLevelPageModel Model
        {
            // Returns null if the binding context is set to any other type.
            get { return BindingContext as NoiseLevelPageModel; }
        }

        #endregion Properties
    }
}

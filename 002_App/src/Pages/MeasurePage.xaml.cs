/*
 * Runs a room measurement in two steps. Calibration records about two seconds of ambient sound to
 * get the background noise level, and a positive level unlocks the measure button. Measuring
 * starts a ReverberantMeasure with that level and, when it stops, shows either a no-signal message
 * or a single ResultView. The request and save handlers read that ResultView's model into a
 * MeasurementModel and open a popup. The _measure field carries the running measurement across
 * clicks, and IsBusy keeps request and save from overlapping.
 */
namespace App.Pages
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using global::App.Code;
    using global::App.Code.Base;
    using global::App.Code.Extensions;
    using global::App.Code.Models;
    using global::App.Code.Models.Extensions;
    using global::App.Code.Providers;
    using global::App.Views;
    using Rensatia.Acoustic.App.Code.Controls;
    using Microsoft.AppCenter.Analytics;
    using Plugin.AudioRecorder;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using global::App.Code.Acoustic;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurePage : Code.Base.ContentPage
    {
        /// <summary>
        /// Kept between clicks so it can be disposed before a new measurement replaces it and when
        /// the page disappears.
        /// </summary>
        private ReverberantMeasure _measure;
        private readonly ToastMessageProvider _toastMessageProvider;

        public MeasurePage(MeasurePageModel model)
        {
            InitializeComponent();

            _toastMessageProvider = App.GetService<ToastMessageProvider>();

            BindingContext = model;
        }

        /// <summary>
        /// Every handler assumes the binding context is a MeasurePageModel; with any other context
        /// this yields null.
        /// </summary>
        private MeasurePageModel Model => BindingContext as MeasurePageModel;

        /// <summary>
        /// Resets the enable flags and the indicator each time the page shows, but leaves
        /// MeasureButtonVisible as the last calibration set it.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            Model.CalibrateButtonEnabled = true;
            Model.MeasureButtonEnabled = true;
            Model.MeasuringIndicatorIsRunning = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The IsDisposed check keeps an already disposed measurement from being disposed a
            // second time.
            if (_measure != null && !_measure.IsDisposed)
            {
                _measure.Dispose();
            }
        }

        private async void CalibrateButton_OnClicked(object sender, EventArgs e)
        {
            Model.MeasuringIndicatorIsRunning = true;
            Model.CalibrateButtonEnabled = false;
            Model.MeasureButtonEnabled = false;

            _toastMessageProvider.Show(Properties.Resources.ResourceManager.GetStringByPlatformCulture("MessageCalibrating", Device.RuntimePlatform), 2);

            // Disposes any earlier measurement before the microphone is taken for calibration; the
            // field itself is not replaced here.
            _measure?.Dispose();

            // The ten-second timeout is only a limit; the recording is stopped by hand after the
            // two-second delay below.
            var recorder = new AudioRecorderService
            {
                StopRecordingAfterTimeout = true,
                TotalAudioTimeout = TimeSpan.FromSeconds(10),
                StopRecordingOnSilence = false
            };

            await recorder.StartRecording();

            await Task.Delay(2000);

            await recorder.StopRecording(false);
            // The average is taken from the finished recording file at the recorder's sample rate,
            // and the measure object is disposed once the value is read.
            using (var avg = new AverageDbMeasure(recorder.GetAudioFileStream(), recorder.PreferredSampleRate))
            {
                Model.BackgroundNoiseLevel = avg.GetAverageDb();
            }

            // Only a level above zero counts as calibrated. Otherwise MeasureButtonEnabled stays
            // false from the start of this handler until OnAppearing or a later good calibration
            // sets it again.
            if (Model.BackgroundNoiseLevel > 0)
            {
                _toastMessageProvider.Show(Properties.Resources.ResourceManager.GetStringByPlatformCulture("MessageMeasure", Device.RuntimePlatform), 10);

                Model.CalibrateButtonEnabled = true;
                Model.MeasureButtonVisible = true;
                Model.MeasureButtonEnabled = true;
                Model.MeasuringIndicatorIsRunning = false;
            }
            else
            {
                _toastMessageProvider.Show(Properties.Resources.ResourceManager.GetStringByPlatformCulture("ErrorCalibrate", Device.RuntimePlatform), 10);

                Model.CalibrateButtonEnabled = true;
                Model.MeasuringIndicatorIsRunning = false;
            }
        }

        private async void MeasureButton_OnClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Messung gestartet.");
            Model.MeasuringIndicatorIsRunning = true;
            Model.CalibrateButtonEnabled = false;
            Model.MeasureButtonEnabled = false;
            _toastMessageProvider.Show(Properties.Resources.ResourceManager.GetStringByPlatformCulture("MessageMeasuring", Device.RuntimePlatform), 2);

            _measure?.Dispose();
            // The calibrated background level is handed to the new measurement, and the stop
            // handler is attached before StartAsync is awaited.
            _measure = new ReverberantMeasure(Model.BackgroundNoiseLevel);
            _measure.StopRecording += (samples) =>
            {
                Model.CalibrateButtonEnabled = true;
                Model.MeasureButtonEnabled = true;
                Model.MeasuringIndicatorIsRunning = false;

                // The view work is marshalled to the main thread because the handler may not be
                // raised on it. Null samples mean no signal was captured.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (samples is null)
                    {
                        _toastMessageProvider.Show(Properties.Resources.ResourceManager.GetStringByPlatformCulture("ErrorMessageMeasureNoSignal", Device.RuntimePlatform), 10);
                    }
                    else
                    {
                        ResultViewActions.IsVisible = true;
                        NoResult.IsVisible = false;
                        ResultView.IsVisible = true;
                        // Clearing first keeps exactly one ResultView, which the request and save
                        // handlers read with First().
                        ResultView.Children.Clear();

                        ResultView.Children.Add(new ResultView(new ResultViewModel().Construct(Model, samples)));
                    }
                });
            };

            await _measure.StartAsync();
        }

        public async void RequestButton_OnClicked(object sender, EventArgs e)
        {
            // IsBusy drops repeated taps while the checks or the popup push are still awaited.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert(GetResourceString("TitleInternetConnection"), GetResourceString("ErrorNoActiveInternet"), "OK");
                // IsBusy is reset before the early return so that a later tap can try again.
                IsBusy = false;
                return;
            }

            // A ResultView exists once a measurement has produced samples; that is also when
            // ResultViewActions is made visible.
            if (ResultView.Children.First() is ResultView resultView)
            {
                var model = new RequestViewModel(GetMeasurementModel(resultView));
                var view = new RequestView(model);
                // The popup gets its image bytes from the result view through this event.
                view.GetImageBytes += resultView.GetImageBytes;
                await PopupNavigation.Instance.PushAsync(view, true);
            }

            IsBusy = false;
        }

        public async void SaveButton_OnClicked(object sender, EventArgs e)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            if (ResultView.Children.First() is ResultView resultView)
            {
                var model = GetMeasurementModel(resultView);
                var view = new SaveView(model);
                view.SaveImage += resultView.SaveImage;
                await PopupNavigation.Instance.PushAsync(view, true);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Joins room data from the page model with results from the result view. The name adds one
        /// to the stored count, so with 3 saved measurements the suffix is "(4)".
        /// </summary>
        private MeasurementModel GetMeasurementModel(ResultView resultView)
        {
            return new MeasurementModel
            {
                Name = $"{Properties.Resources.ResourceManager.GetStringByPlatformCulture("DefaultSaveName", Device.RuntimePlatform)} ({new MeasurementProvider().GetCount() + 1})",
                Room = new MeasurementRoom
                {
                    Type = Model.Type,
                    TypeOfUse = Model.TypeOfUse,
                    Width = Model.Width,
                    Height = Model.Height,
                    Length = Model.Length,
                    BackgroundNoiseLevel = Model.BackgroundNoiseLevel
                },
                Result = new MeasurementResult
                {
                    T60ist = resultView.Model.T60ist,
                    T60soll = resultView.Model.T60soll,
                    Aist = resultView.Model.Aist,
                    Asoll = resultView.Model.Asoll,
                },
                RawSamples = resultView.Model.RawSamples
            };
        }
    }
}

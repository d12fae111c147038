/*
 * Saves the bound measurement from a popup: the model is written as JSON to a file with a new
 * unique name, and SaveImage subscribers receive that same name for their own files. Controls stay
 * locked during the save and are restored only on failure; success closes the popup.
 */
using App.Code;
using App.Code.Base;
using App.Code.Models;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;

namespace App.Views
{
    public partial class SaveView : PopupPage
    {
        private MeasurementModel Model
        {
            get
            {
                return BindingContext as MeasurementModel;
            }
        }

        public delegate void SaveImageAndRawDataEventHandler(string uniqueFileName);
        public event SaveImageAndRawDataEventHandler SaveImage;

        public SaveView(MeasurementModel model)
        {
            InitializeComponent();
            BindingContext = model;
        }

        private async void SaveButton_Clicked(object sender, EventArgs e)
        {
            SaveButton.IsEnabled = false;
            CancelButton.IsVisible = false;
            ProcessSaveIndicator.IsVisible = true;
            ProcessSaveIndicator.IsRunning = true;

            try
            {
                // The N format gives 32 hex digits without hyphens, shared by the JSON file and
                // the image.
                var uniqueFileName = Guid.NewGuid().ToString("N");

                File.WriteAllText(Path.Combine(AppSettings.DataPath, "Measurements", uniqueFileName + AppSettings.MeasurementFileExtension), JsonConvert.SerializeObject(Model));

                // Runs after the JSON write, so subscribers hear of the name only once the
                // measurement file exists.
                SaveImage.Invoke(uniqueFileName);

                await PopupNavigation.Instance.PopAsync();
                ShowToastMessage(GetResourceString("MessageSaveSuccess"));
                Analytics.TrackEvent("Messung gespeichert.");
            }
            catch (Exception ex)
            {
                // Undo the busy state so the user can retry or cancel.
                ProcessSaveIndicator.IsRunning = false;
                ProcessSaveIndicator.IsVisible = false;
                SaveButton.IsEnabled = true;
                CancelButton.IsVisible = true;

                await HandleException("SaveButton_Clicked", ex);
            }
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        public void Name_Completed(object sender, EventArgs e)
        {
            // A disabled button means a save is running, so completing the name field cannot start
            // a second one.
            if (!SaveButton.IsEnabled)
                return;

            SaveButton.Focus();
            SaveButton_Clicked(null, null);
        }
    }
}

/*
 * Shows a popup that posts a request built from its view model to a web service as JSON, with an
 * image supplied by whoever handles GetImageBytes. The view model is restored when the page is
 * built and saved after every send attempt, whether it succeeds or fails. While a send runs, the
 * controls are locked; success closes the popup and shows a toast, and any failure goes to
 * HandleException.
 */
using Microsoft.AppCenter.Analytics;
using App.Code;
using App.Code.Base;
using App.Code.Models;
using App.Code.Models.Extensions;
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;

namespace App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestView : PopupPage
    {
        public delegate byte[] GetImageBytesEventHandler();

        /// <summary>
        /// If nothing subscribes, the image is null; with several subscribers, only the last
        /// handler's bytes are used.
        /// </summary>
        public event GetImageBytesEventHandler GetImageBytes;

        private RequestViewModel Model => BindingContext as RequestViewModel;

        public RequestView(RequestViewModel model)
        {
            InitializeComponent();

            // The binding context is whatever TryRestoreState returns, which need not be the
            // instance passed in.
            BindingContext = model.TryRestoreState();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (String.IsNullOrEmpty(CompanyEntry.Text))
            {
                CompanyEntry.Focus();
            }
        }

        private async void SendButton_Clicked(object sender, EventArgs e)
        {
            SendButton.IsEnabled = false;
            CancelButton.IsVisible = false;
            ProcessRequestIndicator.IsRunning = true;
            ProcessRequestIndicator.IsVisible = true;

            try
            {
                using var client = new HttpClient();
                // A response body above 256000 bytes makes PostAsync throw, so that case lands in
                // the catch block.
                client.MaxResponseContentBufferSize = 256000;

                var request = new WebApiRequestModel().Construct(Model);
                request.Measurement.Image = GetImageBytes?.Invoke();
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                using var response = await client.PostAsync(new Uri(AppSettings.RequestWebserviceUrl), content);

                if (response.IsSuccessStatusCode)
                {
                    await PopupNavigation.Instance.PopAsync();

                    ShowToastMessage(GetResourceString("MessageRequestSuccess"), AppConstants.Toast.Success);

                    Analytics.TrackEvent("Anfrage gesendet.");
                }
                else
                {
                    // A non-success status is turned into an exception so that it takes the same
                    // error path; the inner exception records the URL and status code.
                    throw new Exception(GetResourceString("ErrorRequestFailed"), new Exception($"Request to '{AppSettings.RequestWebserviceUrl}' failed with status code '{response.StatusCode}'"));
                }
            }
            catch (Exception ex)
            {
                await HandleException(nameof(RequestView), ex);
            }
            finally
            {
                ProcessRequestIndicator.IsRunning = false;
                ProcessRequestIndicator.IsVisible = false;
                SendButton.IsEnabled = true;
                CancelButton.IsVisible = true;

                // This runs on both success and failure, after the controls are restored.
                await Model.SaveStateAsync();
            }
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}

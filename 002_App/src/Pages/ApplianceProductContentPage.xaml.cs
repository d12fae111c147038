/*
 * Renders an appliance's HTML in a web view whose base URL comes from a platform service for the
 * AppData folder under the data path, so relative resources load from there. http links are sent
 * out to the system browser instead of loading inside the view.
 */
#pragma warning disable
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace App.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplianceProductContentPage
    {
        public ApplianceProductContentPage(Code.HtmlContent content, string title, string toastMessage = null)
        {
            InitializeComponent();

            TitleView.TitleText = title;
            
            ContentWebView.Source = new HtmlWebViewSource()
            {
                BaseUrl = DependencyService.Get<Code.IHtmlWebViewSourceBaseUrl>().Get(System.IO.Path.Combine(Code.AppSettings.DataPath, "AppData")),
                Html = content.Html
            };
        }

        async void ContentWebView_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Any URL starting with http, which includes https, is cancelled in the view and
            // opened in the browser. Other schemes, such as file:, keep loading inside the view.
            if (e.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                await Browser.OpenAsync(e.Url);
            }
        }

        async void ContentWebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (Device.RuntimePlatform == "Android" && e.Url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && e.Url.Contains("#"))
            {
                var url = e.Url.Substring(e.Url.IndexOf("#", StringComparison.OrdinalIgnoreCase) + 1);
                if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    await Browser.OpenAsync(url);
                else if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
                    await Launcher.OpenAsync(uri);
            }
        }
    }
}

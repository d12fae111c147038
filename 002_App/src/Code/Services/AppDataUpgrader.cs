/*
 * Keeps the app data in the AppData folder current against the update web service. CurrentVersion
 * is read from VersionInfo.json on each access, and CheckUpdateAvailableAsync asks the service
 * about that version. DownloadAndInstallUpdateAsync downloads a zip to a temp file, tests it,
 * extracts it over AppData, deletes the temp file and raises DataUpdated. Checking and downloading
 * return their failures in result objects, while installing throws.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using App.Code.Models.AppData;

using ICSharpCode.SharpZipLib.Zip;

using Newtonsoft.Json;

using Xamarin.Essentials;

namespace App.Code.Services
{
    public class AppDataUpgrader : IAppDataUpgrader
    {
        private Version getCurrentVersion()
        {
            var versionInfoFileName = Path.Combine(AppSettings.DataPath, "AppData", "VersionInfo.json");

            if (File.Exists(versionInfoFileName))
            {
                return new Version(JsonConvert.DeserializeObject<VersionInfoModel>(File.ReadAllText(versionInfoFileName)).Version);
            }
            else
            {
                // Without VersionInfo.json the version is 0.0, so a check then requests check/0.0.
                return new Version();
            }
        }

        private HttpClient getHttpClient()
        {
            // Each call builds a new client with a JSON Accept header, Basic authorization from
            // the configured credentials string and an api-key header; callers dispose it.
            var client = new HttpClient { BaseAddress = new Uri(AppSettings.UpdateWebserviceUrl) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", AppSettings.UpdateWebsericeApiCredentials);
            client.DefaultRequestHeaders.Add("api-key", AppSettings.UpdateWebsericeApiKey);

            return client;
        }

        public Version CurrentVersion
        {
            get
            {
                return this.getCurrentVersion();
            }
        }

        public event EventHandler DataUpdated;

        /// <summary>
        /// Holt Update Info von Webserver
        /// </summary>
        public async Task<CheckUpdateResultModel> CheckUpdateAvailableAsync()
        {
            var result = new CheckUpdateResultModel();

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using var client = this.getHttpClient();

                    // ToString(2) keeps only major and minor: version 1.4.2 requests check/1.4
                    // relative to the base address.
                    using var httpResponse = await client.GetAsync($"check/{this.CurrentVersion.ToString(2)}");

                    // A non-success status leaves both Response and LastError unset, the same as
                    // when there is no internet connection.
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        var checkResult = JsonConvert.DeserializeObject<Rensatia.AcousticApp.Backend.WebApi.Models.CheckVersionResultModel>(await httpResponse.Content.ReadAsStringAsync());
                        result.Response = checkResult;
                    }
                }
                catch (Exception ex)
                {
                    // Network and JSON errors are returned, not thrown.
                    result.LastError = ex;
                }
            }

            return result;
        }

        public async Task<DownloadUpdateResultModel> DownloadUpdateAsync(string url)
        {
            var result = new DownloadUpdateResultModel();

            try
            {
                using var client = this.getHttpClient();
                // The shared client asks for JSON, so the Accept header is replaced with
                // application/zip for the package download.
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/zip"));

                // The url must be absolute; new Uri throws for a relative string, and that
                // exception ends up in LastError.
                using var httpResponse = await client.GetAsync(new Uri(url));

                if (httpResponse.IsSuccessStatusCode)
                {
                    // A GUID file name keeps downloads from colliding in the temp folder.
                    result.TempFilePath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.zip");

                    using (var fs = new FileStream(result.TempFilePath, FileMode.OpenOrCreate))
                    {
                        await httpResponse.Content.CopyToAsync(fs);
                    }
                }
                else
                {
                    // Throws HttpRequestException here, so a failed status is reported through
                    // LastError with TempFilePath left null.
                    httpResponse.EnsureSuccessStatusCode();
                }
            }
            catch (Exception ex)
            {
                result.LastError = ex;
            }

            return result;
        }

        public async Task DownloadAndInstallUpdateAsync(string url)
        {
            var downloadResult = await this.DownloadUpdateAsync(url);

            var appDataDirectory = Path.Combine(AppSettings.DataPath, "AppData");

            if (downloadResult.LastError != null)
            {
                // Download errors are rethrown to the caller, unlike in the check and download
                // methods.
                throw downloadResult.LastError;
            }
            else
            {
                try
                {
                    using (var zip = new ZipFile(downloadResult.TempFilePath))
                    {
                        // Passing true tests the entry data as well as the headers, so a damaged
                        // package stops before any file in AppData is overwritten.
                        if (!zip.TestArchive(true))
                        {
                            throw new Exception("Ein schwerwiegender Fehler ist aufgetreten. Produktdaten sind fehlerhaft.");
                        }
                    }

                    var zipper = new FastZip();
                    // Overwrites existing files in AppData; the last two arguments restore entry
                    // timestamps and refuse entries whose paths leave the target folder.
                    zipper.ExtractZip(downloadResult.TempFilePath, appDataDirectory, FastZip.Overwrite.Always, null, null, null, true, false);
                }
                finally
                {
                    // The downloaded zip is removed whether the test and extraction succeed or
                    // throw.
                    File.Delete(downloadResult.TempFilePath);
                }
                // Raised only after extraction has completed, with null event args; a later
                // CurrentVersion read sees any VersionInfo.json the package wrote.
                DataUpdated?.Invoke(this, null);
            }
        }
    }
}

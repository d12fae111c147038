/*
 * Holds app-wide configuration: web service endpoints and keys, storage locations, the measurement
 * file extension and platform checks, plus two values persisted in Application.Current.Properties.
 * The persisted setters block on SavePropertiesAsync through AsyncHelper.RunSync, so each value is
 * saved before the setter returns. Application.Current must exist before any persisted property is
 * read or written.
 */
using System;

using App.Code.Helper;

using Xamarin.Forms;

namespace App.Code
{
    public class AppSettings
    {
        /// <summary>
        /// These are public mutable static fields rather than constants, so any code can reassign
        /// them at runtime; AppDataUpgrader reads the update values each time it builds an
        /// HttpClient.
        /// </summary>
        public static string RequestWebserviceUrl = "https://app-backend.example/mail.php";

        public static string RequestWebsericeApiKey = "YOUR_REQUEST_API_KEY";

        public static string UpdateWebserviceUrl = "https://update-api.example/";

        public static string UpdateWebsericeApiKey = "YOUR_UPDATE_API_KEY";

        public static string UpdateWebsericeApiCredentials = "YOUR_BASE64_CREDENTIALS";

        /// <summary>
        /// Root for persistent files; the providers and the upgrader append AppData or Measurements
        /// to this path.
        /// </summary>
        public static string DataPath
        {
            get
            {
                // store persistent data in user documents
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
        }

        public static string MeasurementFileExtension
        {
            get
            {
                // Includes the leading dot, so MeasurementProvider builds the search pattern
                // *.rt60m by prefixing only an asterisk.
                return ".rt60m";
            }
        }

        public static object DefaultLanguageCode
        {
            get
            {
                return "de";
            }
        }

        public static bool IsAndroid
        {
            get
            {
                return Device.RuntimePlatform == Device.Android;
            }
        }

        public static bool IsiOS
        {
            get
            {
                return Device.RuntimePlatform == Device.iOS;
            }
        }

        public static int NoiseLevelMeasureTimeout
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Bis einschliesslich Report-Id wurde der Crash behandelt
        /// </summary>
        public static string LastHandledCrashReportId
        {
            get
            {
                // Returns null when no report id has been stored yet; a stored object is turned
                // into text with ToString.
                if (Application.Current.Properties.TryGetValue("LastHandledCrashReportId", out var objLastHandledCrashReportId))
                    return objLastHandledCrashReportId.ToString();

                return null;
            }
            set
            {
                Application.Current.Properties["LastHandledCrashReportId"] = value;
                AsyncHelper.RunSync(() => Application.Current.SavePropertiesAsync());
            }
        }

        /// <summary>
        /// Wird beim der Initialisierung gesetzt
        /// </summary>
        public static DateTime? FirstTimeStart
        {
            get
            {
                // The stored object is cast straight to DateTime, so it must have been written as
                // a DateTime, as this setter does.
                if (Application.Current.Properties.TryGetValue("FirstTimeStart", out var objFirstTimeStart))
                    return (DateTime)objFirstTimeStart;

                return null;
            }
            set
            {
                // Requires a non-null value: reading Value on a null DateTime? throws
                // InvalidOperationException before anything is stored.
                Application.Current.Properties["FirstTimeStart"] = value.Value;
                AsyncHelper.RunSync(() => Application.Current.SavePropertiesAsync());
            }
        }

        public static double UpdateCheckInterval
        {
            get
            {
                return 5;
            }
        }
    }
}

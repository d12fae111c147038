/*
 * Persists user choices in Application.Current.Properties and saves synchronously through
 * AsyncHelper on every set, so each value is stored before the setter returns.
 */
using System;

using App.Code.Helper;

using Xamarin.Forms;

namespace App.Code
{
    public static class UserSettings
    {
        /// <summary>
        /// Ruhepegel Delta
        /// </summary>
        public static double DbOffset
        {
            get
            {
                if (Application.Current.Properties.TryGetValue("DbOffset", out var objDbOffset))
                {
                    return Convert.ToDouble(objDbOffset);
                }

                return 0;
            }
            set
            {
                Application.Current.Properties["DbOffset"] = value;
                AsyncHelper.RunSync(() => Application.Current.SavePropertiesAsync());
            }
        }

        /// <summary>
        /// Benutzereinstellung für Senden eines Berichts wenn die App abstürzt
        /// </summary>
        public static SendCrashReportEnum SendCrashReport
        {
            get
            {
                if (Application.Current.Properties.TryGetValue("SendCrashReport", out var objSendCrashReport))
                {
                    // Stored as the enum member name; a missing or unparsable entry reads as
                    // Unknown.
                    if (Enum.TryParse(objSendCrashReport.ToString(), out SendCrashReportEnum result))
                        return result;
                }

                return SendCrashReportEnum.Unknown;
            }
            set
            {
                Application.Current.Properties["SendCrashReport"] = value.ToString();
                AsyncHelper.RunSync(() => Application.Current.SavePropertiesAsync());
            }
        }
    }
}

/*
 * Result of an update download: the temporary file path and any error.
 */
using System;

namespace App.Code.Models.AppData
{
    public class DownloadUpdateResultModel
    {
        public string TempFilePath { get; set; }

        public Exception LastError { get; set; }
    }
}

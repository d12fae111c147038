/*
 * Holds a version check result: a current flag, a download link with file size, the current
 * version, a release id and a release-file password.
 */
using System;

namespace Rensatia.AcousticApp.Backend.WebApi.Models
{
    public class CheckVersionResultModel
    {
        public bool IsCurrent { get; set; }
        public string DownloadUrl { get; set; }
        public long FileSize { get; set; }
        public string CurrentVersion { get; set; }
        public Guid ReleaseId { get; set; }
        public string ReleaseFilePassword { get; set; }
    }
}

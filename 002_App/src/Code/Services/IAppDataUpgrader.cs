/*
 * Contract for updating app data: the current version, a DataUpdated event, an update check, a
 * download, and a download with install.
 */
using System;
using System.Threading.Tasks;

using App.Code.Models.AppData;

namespace App.Code.Services
{
    public interface IAppDataUpgrader
    {
        Version CurrentVersion { get; }

        event EventHandler DataUpdated;

        Task<CheckUpdateResultModel> CheckUpdateAvailableAsync();

        Task<DownloadUpdateResultModel> DownloadUpdateAsync(string url);

        Task DownloadAndInstallUpdateAsync(string url);
    }
}

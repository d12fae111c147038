/*
 * Info page data: the entry list, plus the app name and a version label read from AppInfo on each
 * access.
 */
using System.Collections.Generic;

using Xamarin.Essentials;

namespace App.Code.Models
{
    public class InfoPageModel
    {
        public ICollection<InfoModel> InfoListItems { get; set; }

        public string LabelAppTitle => AppInfo.Name;

        public string LabelAppVersion => $"Version {AppInfo.VersionString}";
    }
}

/*
 * Holds a version as a string.
 */
namespace App.Code.Models.AppData
{
    public class VersionInfoModel
    {
        public string Version { get; set; }
    }
}

/*
 * Lists the paths of saved measurement files by extension in the Measurements folder under
 * DataPath. GetCount rescans the folder on each call, and Directory.GetFiles throws if the folder
 * is missing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Code.Providers
{
    public class MeasurementProvider
    {

        public IList<string> GetAll()
        {
            return Directory.GetFiles(Path.Combine(AppSettings.DataPath, "Measurements"), $"*{AppSettings.MeasurementFileExtension}").ToList();
        }

        public int GetCount()
        {
            return this.GetAll().Count;
        }
    }
}

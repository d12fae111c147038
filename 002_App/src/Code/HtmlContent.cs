/*
 * Loads an HTML file by name from the AppData folder under DataPath and reads the file again on
 * every Html access; if the file is missing, the getter throws.
 */
using System.IO;

namespace App.Code
{
    public class HtmlContent
    {
        private string _contentFileName;

        public HtmlContent(string contentFileNamne)
        {
            _contentFileName = contentFileNamne;
        }

        public string Html
        {
            get
            {
                return File.ReadAllText(Path.Combine(AppSettings.DataPath, "AppData", _contentFileName));
            }
        }
    }
}

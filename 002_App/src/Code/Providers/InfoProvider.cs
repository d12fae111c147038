/*
 * Reads Infos.json from the AppData folder once, in the constructor, and serves that list; a
 * missing file only logs a warning and leaves the list empty.
 */
using System.Collections.Generic;
using System.IO;

using App.Code.Models;

using Newtonsoft.Json;

namespace App.Code.Providers
{
    public class InfoProvider
    {
        private const string JsonDataFileName = "Infos.json";

        private readonly ILogger _logger;

        private IList<InfoModel> _items = new List<InfoModel>();

        public InfoProvider(ILogger logger)
        {
            _logger = logger;

            var fileName = Path.Combine(AppSettings.DataPath, "AppData", JsonDataFileName);

            if (File.Exists(fileName))
            {
                _items = JsonConvert.DeserializeObject<IList<InfoModel>>(File.ReadAllText(fileName));
            }
            else
            {
                _logger.Warn("Infos.json not found in app data folder.");
            }
        }

        public IList<InfoModel> GetAll()
        {
            // Returns the stored list itself, so changes made by a caller are seen by later GetAll
            // calls on this instance.
            return _items;
        }
    }
}

/*
 * Supplies product groups from ProductGroups.json and rereads the file on every GetAll, so
 * replaced app data is picked up without a new provider.
 */
using System.Collections.Generic;
using System.IO;

using App.Code.Models;

using Newtonsoft.Json;

namespace App.Code.Providers
{
    public class ProductGroupProvider
    {
        private const string JsonDataFileName = "ProductGroups.json";

        private readonly ILogger _logger;

        private IList<ProductGroupModel> _items = new List<ProductGroupModel>();

        public ProductGroupProvider(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Public, so callers can reload the data without fetching the list.
        /// </summary>
        public void loadJson()
        {
            var fileName = Path.Combine(AppSettings.DataPath, "AppData", JsonDataFileName);

            if (File.Exists(fileName))
            {
                _items = JsonConvert.DeserializeObject<IList<ProductGroupModel>>(File.ReadAllText(fileName));
            }
            else
            {
                // When the file is missing, the previously loaded list is kept; it is empty until
                // a read has succeeded.
                _logger.Warn("ProductGroups.json not found in app data folder.");
            }
        }

        /// <summary>
        /// Inhalte der Appliances im Startmenü
        /// </summary>
        public IList<ProductGroupModel> GetAll()
        {
            this.loadJson();

            return _items;
        }
    }
}

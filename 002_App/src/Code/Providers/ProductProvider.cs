/*
 * Supplies products from Products.json and rereads the file before every query. Besides listing
 * and lookup by Id, it turns a missing absorption amount into suggestions: for each product size
 * with a positive absorption surface, it computes how many whole units fit into that amount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using App.Code.Models;

using Newtonsoft.Json;

namespace App.Code.Providers
{
    public class ProductProvider
    {
        private const string JsonDataFileName = "Products.json";

        private readonly ILogger _logger;

        private IList<ProductModel> _items = new List<ProductModel>();

        public ProductProvider(ILogger logger)
        {
            _logger = logger;


        }

        private void loadJson()
        {
            var fileName = Path.Combine(AppSettings.DataPath, "AppData", JsonDataFileName);

            if (File.Exists(fileName))
            {
                _items = JsonConvert.DeserializeObject<IList<ProductModel>>(File.ReadAllText(fileName));
            }
            else
            {
                // A missing file keeps the previous list, which starts empty.
                _logger.Warn("Products.json not found in app data folder.");
            }
        }

        /// <summary>
        /// Alle Produkte
        /// </summary>
        public IList<ProductModel> GetAll()
        {
            this.loadJson();

            return _items;
        }

        public IList<ProductSuggestionListItem> GetProductSuggestions(double adiff)
        {
            this.loadJson();

            var result = new List<ProductSuggestionListItem>();

            foreach (var product in _items)
            {
                foreach (var dimension in product.Dimensions)
                {
                    // Null or non-positive surfaces are skipped, which also avoids dividing by
                    // zero.
                    if (dimension.AbsorptionSurface != null && dimension.AbsorptionSurface > 0)
                    {
                        // The cast truncates toward zero: adiff 8 and surface 3 give 2; a
                        // non-positive adiff gives a count of 0 or less and adds nothing.
                        var count = (int) (adiff / dimension.AbsorptionSurface);
                        if (count > 0)
                            result.Add(new ProductSuggestionListItem() { Product = product, Amount = count, Dimension = dimension.Dimension });
                    }
                }
            }

            // Sorted by product name, then by amount.
            return result.OrderBy(item => item.Product.Name).ThenBy(item => item.Amount).ToList();
        }

        /// <summary>
        /// Pdukte nach der ID
        /// </summary>
        public ProductModel GetById(Guid id)
        {
            this.loadJson();

            // Returns null when no product has the id.
            return _items.FirstOrDefault(item => item.Id == id);
        }
    }
}

/*
 * A suggested product with quantity and size; DisplayTitle reads like "3 x Name", and HasDetails
 * requires a content file.
 */
namespace App.Code.Models
{
    public class ProductSuggestionListItem
    {
        public ProductModel Product { get; set; }

        public int Amount { get; set; }

        public string Dimension { get; set; }

        public string DisplayTitle => $"{Amount} x {Product.Name}";

        public bool HasDetails => !string.IsNullOrEmpty(Product.ContentFile);
    }
}

namespace App.Code.Models
{
    public class ProductSuggestionListItem
    {
        public ProductModel Product { get; set; }

        public int Amount { get; set; }

        public string Dimension { get; set; }
    }
}

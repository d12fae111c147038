/*
 * A product size variant; a null or non-positive AbsorptionSurface excludes it from suggestions.
 */
namespace App.Code.Models
{
    public class DimensionsModel
    {
        public string Dimension { get; set; }
        
        public double? AbsorptionSurface { get; set; }
    }
}

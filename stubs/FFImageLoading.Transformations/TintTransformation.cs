// Stand-in for the FFImageLoading tint transformation, which is not served here: it holds its settings.
namespace FFImageLoading.Transformations
{
    public class TintTransformation
    {
        public string HexColor { get; set; }

        public bool EnableSolidColor { get; set; }
    }
}

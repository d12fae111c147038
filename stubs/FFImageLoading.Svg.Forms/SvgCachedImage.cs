// Stand-in for the FFImageLoading SVG image view, which is not served here: an image view that holds its source.
namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}

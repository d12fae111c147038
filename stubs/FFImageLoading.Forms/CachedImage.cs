// Stand-in for the FFImageLoading.Forms image view, which is not served here: it holds its source and
// the properties the app sets; nothing is decoded or drawn.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect { get; set; }

        public bool FadeAnimationEnabled { get; set; }

        public bool FadeAnimationForCachedImages { get; set; }

        public int FadeAnimationDuration { get; set; }

        public int LoadingDelay { get; set; }

        public List<object> Transformations { get; set; } = new List<object>();
    }
}

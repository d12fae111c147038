/*
 * Stepper that adds four bindable styling properties: button width, button font size, tint color
 * and text color. Each CLR property only wraps GetValue and SetValue, so XAML, styles and bindings
 * all set the same stored value. The defaults are 0 and Color.Default.
 */
using Xamarin.Forms;

namespace Rensatia.Acoustic.App.Code.Controls
{
    public class Stepper : Xamarin.Forms.Stepper
    {
        /// <summary>
        /// The name string must match the CLR property name for XAML and bindings to find the
        /// property.
        /// </summary>
        public static readonly BindableProperty ButtonWidthProperty = BindableProperty.Create(
            "ButtonWidth",
            typeof(int),
            typeof(Stepper),
            default(int));

        public static readonly BindableProperty ButtonFontSizeProperty = BindableProperty.Create(
            "ButtonFontSize",
            typeof(int),
            typeof(Stepper),
            default(int));

        /// <summary>
        /// Color.Default means no color has been set.
        /// </summary>
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            "TintColor",
            typeof(Color),
            typeof(Stepper),
            Color.Default);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            "TextColor",
            typeof(Color),
            typeof(Stepper),
            Color.Default);

        public int ButtonWidth
        {
            get => (int)GetValue(ButtonWidthProperty);
            set => SetValue(ButtonWidthProperty, value);
        }

        public int ButtonFontSize
        {
            get => (int)GetValue(ButtonFontSizeProperty);
            set => SetValue(ButtonFontSizeProperty, value);
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }
}

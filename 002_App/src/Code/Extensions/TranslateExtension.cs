/*
 * XAML markup extension that gives the resource string for the current platform and device
 * culture, or the key itself when none exists, upper-cased on request.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Code.Extensions
{
    /// <summary>
    /// XAML: {extensions:Translate Name=Key} or {extensions:Translate Key}, the resource string for the platform.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Name { get; set; }

        public bool ToUppercase { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            var text = Properties.Resources.ResourceManager.GetStringByPlatformCulture(Name, Device.RuntimePlatform) ?? Name;
            // Upper-casing follows the rules of the current culture.
            return ToUppercase ? text.ToUpper() : text;
        }

        /// <summary>
        /// The untyped interface forwards to the typed method.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

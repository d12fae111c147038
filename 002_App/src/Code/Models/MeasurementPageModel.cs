/*
 * Page model for showing one measurement's room; only Name can be set from outside the assembly.
 * Each display property builds a label from the localized caption, a colon, the dimension with one
 * decimal in the current culture, and the unit m.
 */
using App.Code.Audio;
using App.Code.Extensions;
using App.Code.Localization;
using Xamarin.Forms;
using Resx = App.Properties;

namespace App.Code.Models
{
    public class MeasurementPageModel
    {
        public string Name { get; set; }

        public string UniqueId { get; internal set; }

        public MeasurementModel Measurement { get; internal set; }

        public string RoomType { get; internal set; }

        public RequirementGroupEnum RoomTypeOfUse { get; internal set; }

        public double RoomLength { get; internal set; }

        public double RoomWidth { get; internal set; }

        public double RoomHeight { get; internal set; }

        public string DisplayLength
        {
            get
            {
                // Example: RoomLength 3.14 with a German culture gives the number part 3,1; the
                // caption comes from the MeasureLength resource key for the current platform.
                return $"{Resx.Resources.ResourceManager.GetStringByPlatformCulture("MeasureLength", Device.RuntimePlatform)}: {RoomLength.ToString("F1", Xamarin.Forms.DependencyService.Get<ILocalize>().GetCurrentCultureInfo())} m";
            }
        }

        public string DisplayWidth
        {
            get
            {
                return $"{Resx.Resources.ResourceManager.GetStringByPlatformCulture("MeasureWidth", Device.RuntimePlatform)}: {RoomWidth.ToString("F1", Xamarin.Forms.DependencyService.Get<ILocalize>().GetCurrentCultureInfo())} m";
            }
        }

        public string DisplayHeight
        {
            get
            {
                return $"{Resx.Resources.ResourceManager.GetStringByPlatformCulture("MeasureHeight", Device.RuntimePlatform)}: {RoomHeight.ToString("F1", Xamarin.Forms.DependencyService.Get<ILocalize>().GetCurrentCultureInfo())} m";
            }
        }
    }
}

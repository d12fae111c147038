/*
 * View model for an appliance entry. It copies the name, header image, content file and
 * requirement group from a ProductGroupModel and adds toast text resolved from resources.
 */
using System.IO;

using App.Code.Audio;
using App.Code.Extensions;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using App.Properties;
using Xamarin.Forms;

namespace App.Code.Models
{
    public class ApplianceListModel
    {
        public ApplianceListModel(ProductGroupModel productGroupModel)
        {
            this.Name = productGroupModel.Name;
            this.Image = productGroupModel.HeaderImageFile;
            this.ContentFile = productGroupModel.ContentFile;
            this.RequirementGroup = productGroupModel.RequirementGroup;
        }

        /// <summary>
        /// Holds a resource key, not display text; setting it to null or empty hides the toast
        /// through ShowToastMessage.
        /// </summary>
        public string ToastMessage { get; set; } = "MessageTouchAbsorber";

        public string Name { get; set; }

        public string Image { get; set; }

        public string ContentFile { get; set; }

        public string ImageFilePath
        {
            get
            {
                // The image name is combined with the AppData folder under DataPath; Path.Combine
                // throws if Image is null.
                return Path.Combine(AppSettings.DataPath, "AppData", this.Image);
            }
        }

        /// <summary>
        /// Serialized as the enum member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public RequirementGroupEnum RequirementGroup { get; set; }

        [JsonIgnore]
        public bool ShowToastMessage
        {
            get => !string.IsNullOrEmpty(ToastMessage);
        }

        [JsonIgnore]
        public string DisplayToastMessage
        {
            get => Resources.ResourceManager.GetStringByPlatformCulture(ToastMessage, Device.RuntimePlatform);
        }
    }
}

/*
 * A product group with a display name, header image and content file names, plus a requirement
 * group.
 */
using App.Code.Audio;

namespace App.Code.Models
{
    public class ProductGroupModel
    {
        public string Name { get; set; }

        public string HeaderImageFile { get; set; }

        public string ContentFile { get; set; }

        public RequirementGroupEnum RequirementGroup { get; set; }
    }
}

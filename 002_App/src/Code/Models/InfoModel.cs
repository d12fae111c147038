/*
 * An info list entry, as deserialized from Infos.json, naming its content file.
 */
namespace App.Code.Models
{
    public class InfoModel
    {
        public string Name { get; set; }

        public string ContentFile { get; set; }
    }
}

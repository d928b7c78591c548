/*
 * Same Type and URL shape as WebsiteLink, but spells the property URL.
 */
using Newtonsoft.Json;
namespace SelneRix.Model
{
    public class Website
    {
        public string Type { get; set; }
        public string URL { get; set; }
    }
}

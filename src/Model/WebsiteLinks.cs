/*
 * Website link record made of a type string and a URL string.
 */
using Newtonsoft.Json;
namespace SelneRix.Model
{
    public class WebsiteLink
    {
        public string Type { get; set; }
        public string Url { get; set; }
    }
}

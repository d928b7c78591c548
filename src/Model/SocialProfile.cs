/*
 * Social profile link made of a type string and a URL string.
 */
using Newtonsoft.Json;
namespace SelneRix.Model
{
    public class SocialProfile
    {
        public string Type { get; set; }
        public string URL { get; set; }
    }
}

/*
 * Plain record pairing a link type with a URL, both as strings.
 */
using Newtonsoft.Json;
namespace SelneRix.Model
{
    public class FacebookLink
    {
        public string Type { get; set; }
        public string Url { get; set; }
    }
}

/*
 * Image entry holding a source, title and alternate text, using lowercase property names.
 */
using Newtonsoft.Json;
namespace SelneRix.Model
{
    public class Photo
    {
        public string src { get; set; }
        public string title { get; set; }
        public string alt { get; set; }
    }
}

/*
 * Wraps a single lowercase-named uri string and nothing else.
 */
namespace SelneRix.Model
{
    public class ImageUri
    {
        public string uri { get; set; }
    }
}

/*
 * Describes one logo image: its src path plus title and alt text.
 */
using SQLite;

namespace SelneRix.Model
{
    public class Logo
    {
        public string src { get; set; }

        public string title { get; set; }

        public string alt { get; set; }
    }
}

/*
 * A Text and Value string pair describing one extra business category.
 */
using SQLite;

namespace SelneRix.Model
{
    public class OtherBusinessCategory
    {
        public string Text { get; set; }

        public string Value { get; set; }
    }
}

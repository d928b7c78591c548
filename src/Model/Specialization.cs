/*
 * Pair of Text and Value strings with no behaviour of its own.
 */
using Newtonsoft.Json;
namespace SelneRix.Model
{
    public class Specialization
    {
        public string Text { get; set; }
        public string  Value { get; set; }
    }
}

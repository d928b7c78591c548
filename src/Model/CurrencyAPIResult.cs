/*
 * Deserialization target for a currency response: text info, a numeric timestamp and a Rate
 * object.
 */
namespace SelneRix.Model
{
    public class CurrencyAPIResult
    {
        public string info { get; set; }
        public string description { get; set; }
        public double timestamp { get; set; }
        public Rate rates { get; set; }
    }
}

/*
 * Display row for one currency, with image, description, code and rate all kept as strings.
 */
namespace SelneRix.Model
{
    public class ExchangeRate
    {
        public string Img { get; set; }
        public string Desc { get; set; }
        public string Code { get; set; }
        public string Rate { get; set; }
    }
}

/*
 * One day's opening and closing times plus a remark, all kept as unparsed strings.
 */
using Newtonsoft.Json;
namespace SelneRix.Model
{
    public class OpeningHour
    {
        public string Day { get; set; }
        public string Open { get; set; }
        public string Closed { get; set; }
        public string Remark { get; set; }
        
    }
}

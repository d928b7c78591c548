/*
 * Holds one event's name, image, start and end dates and address, all as strings.
 */
namespace SelneRix.Model
{
    public class MyTelbeniaEvent
    {
        public string event_name { get; set; }
        public string image { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string address { get; set; }
    }
}

/*
 * A titled map point whose latitude and longitude are kept as strings.
 */
namespace SelneRix.Model
{
    public class GoogleMap
    {
        public string Title { get; set; }
        public string Lat { get; set; }
        public string Lng { get; set; }
    }
}

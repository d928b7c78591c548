namespace SelneRix.Model
{
    public class FreeListingID
    {
        public int id { get; set; }
    }
}

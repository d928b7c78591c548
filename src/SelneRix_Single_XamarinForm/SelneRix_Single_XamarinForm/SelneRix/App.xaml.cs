namespace SelneRix
{
    public enum MenuType
    {
        Home,
        AddListing,
        OurVerticals,
        About,
        Version
    }
}

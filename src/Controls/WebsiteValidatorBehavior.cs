/*
 * Gives the base validator a website pattern: optional http(s)://, a dotted host, an optional
 * path.
 */
namespace SelneRix
{
    public class WebsiteValidatorBehavior : AddressValidatorBehavior
    {
        protected override string Pattern => @"^(https?://)?([\w-]+\.)+[\w-]+(/\S*)?$";
    }
}

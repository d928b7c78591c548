/*
 * Gives the base validator an email pattern: no spaces, one @, a dotted domain.
 */
namespace SelneRix
{
    public class EmailValidatorBehavior : AddressValidatorBehavior
    {
        protected override string Pattern => @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
    }
}

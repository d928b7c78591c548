/*
 * Declares an empty internal class with no members or behavior.
 */
namespace SelneRix.Model
{
    class LastModified
    {
    }
}

/*
 * Declares a Label subtype that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace SelneRix
{
    public class MyLabel : Label
    {
    }
}

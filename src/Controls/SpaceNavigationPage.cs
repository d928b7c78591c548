/*
 * NavigationPage subclass that adds no behaviour; its constructor just forwards the root page.
 */
using Xamarin.Forms;

namespace SelneRix.Controls
{
    public class SpaceNavigationPage : NavigationPage
    {
        public SpaceNavigationPage(Page root)
            : base(root)
        {
        }
    }
}

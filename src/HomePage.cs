/*
 * Builds the tabbed home screen from four pages, shown as tabs in the order they are added.
 */
using SelneRix.View;
using Xamarin.Forms;

namespace SelneRix
{
    public class HomePage : TabbedPage
    {
        public HomePage()
        {
            Children.Add(new MyHome());
            Children.Add(new MyCategory());
            Children.Add(new MyTelbenia());
            Children.Add(new Emergency());
        }
    }
}

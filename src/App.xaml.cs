/*
 * Declares the menu choices and starts the app inside a SpaceNavigationPage around RootPage.
 */
using SelneRix.Controls;
using Xamarin.Forms;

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

    public class App : Application
    {
        /// <summary>
        /// File name that StorageHelper passes to the platform IFileAccessHelper to build the
        /// database path.
        /// </summary>
        public const string DBName = "SelneRix.db3";

        public static double DisplayScreenHeight { get; set; }

        public App()
        {
            MainPage = new SpaceNavigationPage(new RootPage());
        }
    }
}

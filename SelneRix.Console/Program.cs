using System;
using Xamarin.Forms;

namespace SelneRix.Console
{
    public static class Program
    {
        // The stand-in screen is as tall as a phone's.
        public static double ScreenHeight { get; } = 640;

        public static void Main()
        {
            Platform.Init();
            App.DisplayScreenHeight = ScreenHeight;
            Platform.Run(new App(), System.Console.In, System.Console.Out);
        }
    }
}

/*
 * Shows one photo large in three quarters of the screen height and a strip of all given photos in
 * the remaining quarter. Each thumbnail is wrapped in a PinchToZoomContainer. Tapping a thumbnail
 * replaces the large image with that photo. Every image is loaded from its URL and cached for five
 * days.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelneRix.Model;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageFSView : ContentPage
    {
        public ImageFSView(Photo selectedPhoto,List<Photo>photos)
        {
            InitializeComponent();
			double screenHeight = App.DisplayScreenHeight ;
			// For a screen height of 800 units, the main image requests 600 and the strip below
			// requests 200.
			bImg.HeightRequest = screenHeight*0.75;
            bImg.Aspect = Aspect.AspectFit;
            // Trim strips surrounding whitespace from src, and the Uri constructor throws if the
            // trimmed text is not an absolute URI.
            bImg.Source = new UriImageSource
            {
				Uri = new Uri(selectedPhoto.src.Trim()),
				CachingEnabled = true,
                CacheValidity = new TimeSpan(5, 0, 0, 0)
            };

            slImage.HeightRequest = screenHeight*0.25;
            if (photos != null)
            {
                foreach (var p in photos)
                {
                    Image img = new Image();
                    img.Source = new UriImageSource
                    {
                        Uri = new Uri(p.src.Trim()),
                        CachingEnabled = true,
                        CacheValidity = new TimeSpan(5, 0, 0, 0)
                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // The lambda captures the foreach variable p, and each iteration gets its own
                    // copy, so each thumbnail loads its own photo when tapped.
                    tapGestureRecognizer.Tapped += (sender, e) =>
                    {
                        bImg.Source = new UriImageSource
                        {
                            Uri = new Uri(p.src.Trim()),
                            CachingEnabled = true,
                            CacheValidity = new TimeSpan(5, 0, 0, 0)
                        };
                    };
                    img.VerticalOptions = LayoutOptions.FillAndExpand;
                    img.GestureRecognizers.Add(tapGestureRecognizer);
                    PinchToZoomContainer pContainer = new PinchToZoomContainer();
                    pContainer.Content = img;
				
                    slImage.Children.Add(pContainer);
                }
            }
        }
    }
}

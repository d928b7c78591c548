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
        public ImageFSView(Photo sPhoto,List<Photo>phoList)
        {
            InitializeComponent();
			double d = App.DisplayScreenHeight ;
			bImg.HeightRequest = d*0.75;
            bImg.Aspect = Aspect.AspectFit;
            bImg.Source = new UriImageSource
            {
				Uri = new Uri(sPhoto.src.Trim()),
				CachingEnabled = true,
                CacheValidity = new TimeSpan(5, 0, 0, 0)
            };

            slImage.HeightRequest = d*0.25;
            if (phoList != null)
            {
                foreach (var p in phoList)
                {
                    Image img = new Image();
                    img.Source = new UriImageSource
                    {
                        Uri = new Uri(p.src.Trim()),
                        CachingEnabled = true,
                        CacheValidity = new TimeSpan(5, 0, 0, 0)
                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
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

/*
 * Builds a tabbed detail page for a single business from a BusinessApiDTO and a category name. The
 * constructor stores both, then BindTitle sets the page title and calls BindBussinessDetails,
 * which fills every tab at once. Profile, about, visit and gallery content is built from labels
 * with tap handlers, an HTML WebView, a map, a working-hours picker, photos and an optional
 * YouTube WebView. Some tabs are removed from bussinessDetails when their source fields are null.
 * The YouTube player state is shared through wvYoutube and youUrl: it is cleared when the page
 * disappears and reloaded when the page appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using SelneRix.Repositories;
using SelneRix.Helper.CommonEnums;
using System.Linq;
using SelneRix.Model;
using SelneRix.Contracts;
using System.Net;
using System.Text.RegularExpressions;
using Plugin.Connectivity;
using SelneRix;

namespace SelneRix.View
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BussinessDetailsPage : MasterDetailPage
    {
        readonly BusinessRepository businessRepository;
        /// <summary>
        /// Holds the category passed in, or bizDTO.CatName as a fallback. It becomes the page title
        /// and is also used to leave the current category out of the "other categories" list.
        /// </summary>
        string strCategory;
        SelneRix.Model.BusinessApiDTO bizDTO;

        /// <summary>
        /// Created once with a 250 height. It is placed in slYouTube only when the first video link
        /// is of type "youtube".
        /// </summary>
        WebView wvYoutube;
        /// <summary>
        /// Holds the embed URL set by BindBussinessDetails. It stays empty when there is no YouTube
        /// video, and OnAppearing reloads the player from it.
        /// </summary>
        string youUrl;

        /// <summary>
        /// All UI building runs here through BindTitle, so the content is built once per page
        /// instance, not each time the page appears.
        /// </summary>
        public BussinessDetailsPage(BusinessApiDTO bussinessDTO, string category)
        {
            businessRepository = new BusinessRepository();
            strCategory = string.Empty;
            bizDTO = new BusinessApiDTO();
            wvYoutube = new WebView { HeightRequest = 250 };
            youUrl = "";

            // InitializeComponent must run before BindTitle, because the binding code touches
            // XAML-named elements such as tabProfile and slPhones.
            InitializeComponent();

            strCategory = category;
            bizDTO = bussinessDTO;
                     
            BindTitle();
        }
        
        protected override void OnDisappearing()
        {
            // Replacing the source unloads the embedded player page, so the video does not keep
            // running after the user leaves.
            wvYoutube.Source = "about:page";

            base.OnDisappearing();
        }
    
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Restores the embed URL that OnDisappearing replaced. On the first appearance this
            // sets again the URL already assigned in BindBussinessDetails.
            wvYoutube.Source = new UrlWebViewSource { Url = youUrl };
        
          }
 
        /// <summary>
        /// A category of "ALL CATEGORIES" in any letter case, or an empty one, is replaced with the
        /// business's own CatName. For example, "All Categories" becomes "ALL CATEGORIES" after
        /// ToUpper, matches, and the title becomes CatName.
        /// </summary>
        private void BindTitle()
        {
            //if proper category title is not passed
            //eg. search others and nearby pages
            if (strCategory.ToUpper().Equals("ALL CATEGORIES") || string.IsNullOrEmpty(strCategory))
            {
                strCategory = bizDTO.CatName;
            }

            Title = strCategory;

            BindBussinessDetails();
        }

        /// <summary>
        /// Called without await from the constructor. Its only awaited call is the error alert in
        /// the map section.
        /// </summary>
        private async void BindBussinessDetails()
        {           
            // busInfo refers to the stored bizDTO. The edits below are made before it becomes the
            // tabs' binding context, so bindings see the combined FullAddress.
            BusinessApiDTO busInfo = bizDTO;

            busInfo.Name = busInfo.Name + " ";
            // Address "12 Main St" and Township "East" give FullAddress "12 Main St East".
            busInfo.FullAddress = busInfo.Address + " " + busInfo.Township;

            //Profile Tab
            tabProfile.BindingContext = busInfo;
            // All four tabs share the same DTO as their binding context.
            tabAboutUs.BindingContext = busInfo;
            tabVisitUs.BindingContext = busInfo;
            tabGallery.BindingContext = busInfo;

            //Phones
            var strPhones = busInfo.Phones.Split(',').ToList();
            // Only the first three comma-separated phones get a label.
            // "01-234,09-555,02-111,03-222" yields labels "01234", " 09555" and " 02111", keeping
            // the leading spaces left by the split.
            int intCounter = 0;
            
            foreach (string ph in strPhones)
            {
                intCounter++;
                if (intCounter < 4)
                {
                    var labelPhone = new Label
                    {
                        Text = ph.Replace("-",""),
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.Blue,
                        GestureRecognizers = {
                    new TapGestureRecognizer
                    {
                        Command = new Command(()=>
                        {
                            // Each loop iteration captures its own ph, so each label dials its own
                            // number. PhoneCall trims it and strips dashes again.
                            PhoneCall(ph);
                        })
                    }
                }
                    };
                    slPhones.Children.Add(labelPhone);
                }                
            }

            //Email Section
            string strEmail = busInfo.Emails;
            if (!string.IsNullOrEmpty(strEmail))
            {
                string[] eArray = strEmail.Split(',');
                strEmail = eArray[0];
                slEmail.Children.Add(new Image { Source = "Email.jpg", WidthRequest = 24, HeightRequest = 24 });
                var labelEmail = new Label
                {
                    Text = strEmail,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue
                };

                TapGestureRecognizer taps = new TapGestureRecognizer();
                
                taps.Tapped += (s, e) =>
                { 
                    // Opens a mail URI with an empty subject and body.
                    Device.OpenUri(new Uri(String.Format("mailto:{0}?subject={1}&body={2}", strEmail, string.Empty, string.Empty)));
                };
                labelEmail.GestureRecognizers.Add(taps);
                slEmail.Children.Add(labelEmail);
            }

            string strWebsite = "";
            var websites = busInfo.Website;
            if (websites != null)
            {
                if (websites[0].URL != null)
                {
                    strWebsite = websites[0].URL;
                    strWebsite = strWebsite.Replace("https://", "").Replace("http://", "");
                    strWebsite = strWebsite.Split(',')[0];
                }

                slWebsite.Children.Add(new Image { Source = "Website.jpg", WidthRequest = 24, HeightRequest = 24 });
                var labelWebsite = new Label
                {
                    Text = strWebsite,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue,                    
                };

                TapGestureRecognizer tap = new TapGestureRecognizer();

                tap.Tapped += (s, e) =>
                    {
                        // When the first URL was null, the label text stays empty and this length
                        // check keeps the tap from opening anything.
                        if (((Label)s).Text.Length > 0)
                            Device.OpenUri(new Uri("http://" + ((Label)s).Text));
                    };
                labelWebsite.GestureRecognizers.Add(tap);

                slWebsite.Children.Add(labelWebsite);
            }

            string strFB = "";
            var fbArray = busInfo.SocialProfile;
            // Visibility depends on an exact, case-sensitive match with the string "True". Only
            // SocialProfile[0] is read.
            if (busInfo.IsFacebookVisible=="True")
            {
                if (fbArray[0].URL != null)
                {
                    strFB = fbArray[0].URL;
                    strFB = strFB.Replace("https://", "").Replace("http://", "");
                    // After splitting, the code also removes scheme prefixes that have lost their
                    // slashes ("https:" and "http:").
                    strFB = strFB.Split(',')[0].Replace("https:", "").Replace("http:", "");
                }
                
                slFacebook.Children.Add(new Image { Source = "facebook.png", WidthRequest = 24, HeightRequest = 24 });
                var labelFB = new Label
                {
                    Text = strFB,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue,
                };

                TapGestureRecognizer facebookTap = new TapGestureRecognizer();

                facebookTap.Tapped += (s, e) =>
                {
                    // Unlike the website tap, there is no empty-text check here before building
                    // the URI.
                    Device.OpenUri(new Uri("http://" + ((Label)s).Text));
                };
                labelFB.GestureRecognizers.Add(facebookTap);

                slFacebook.Children.Add(labelFB);
            }

            

            var ocArray = busInfo.OtherBusinessCategories;
            if (ocArray != null)
            {
                slOtherCategories.Children.Add(new Label
                {
                    Text = "Other Bussiness Categories",
                    FontFamily = "Zawgyi-One.ttf#Zawgyi-One",
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.PaleVioletRed,
                });

                foreach (var oc in ocArray)
                {
                    // The comparison is exact and case-sensitive against the raw, not
                    // HTML-decoded, category text.
                    if (!strCategory.Equals(oc.Text))
                    {
                        slOtherCategories.Children.Add(new Label
                        {
                            Text = "• " + WebUtility.HtmlDecode(oc.Text),
                            FontFamily = "Zawgyi-One.ttf#Zawgyi-One",
                            FontSize = 14,
                            FontAttributes = FontAttributes.Bold

                        });
                    }
                }
            }

            
            string webData = "";
            var businessProfile = busInfo.BusinessProfile;
            if (!string.IsNullOrEmpty(businessProfile))
            {
                // Decodes entities, then deletes any HTML tags and literal "&nbsp;" sequences and
                // trims the result. A profile made only of markup therefore ends up empty and is
                // skipped.
                businessProfile = System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(businessProfile), @"<[^>]+>|&nbsp;", "").Trim();
                if (!string.IsNullOrEmpty(businessProfile))
                {
                    // Re-encoding makes characters such as < and & display as text inside the
                    // WebView HTML instead of being read as markup.
                    businessProfile = System.Net.WebUtility.HtmlEncode(System.Net.WebUtility.HtmlDecode(businessProfile));
                    webData += "<h3>Bussiness Profile</h3><p class=\"mmzg\">" + businessProfile + "</p>"; 
                }
            }

            
            //Specialization Tab Section
            var specializationArray = busInfo.Specialization;

            if (specializationArray == null)
            {
                // The About Us tab is removed whenever Specialization is null, even if profile
                // text was built above; wvProduct still receives that HTML.
                bussinessDetails.Children.Remove(tabAboutUs);
            }

            if (specializationArray != null)
            {
                webData += "<h3>Product / Service</h3>";
                
                foreach (var sp in specializationArray)
                {
                    // Each specialization value becomes its own paragraph in the Zawgyi-styled
                    // mmzg class, decoded and then re-encoded the same way as the profile.
                    webData += "<p class=\"mmzg\">" + WebUtility.HtmlEncode(WebUtility.HtmlDecode(sp.Value)) + "</p>"; 
                }
            }

            var html = new HtmlWebViewSource();
            // The inline @font-face loads Zawgyi-One.ttf by a relative URL, which the platform
            // base URL below resolves.
            html.Html = "<html><style type=\"text/css\">@font-face {font-family: Zawgyi-One;src: url('Zawgyi-One.ttf')}.mmzg {font-family: Zawgyi-One;}</style><body>" + webData + "</body></html>";
            // IBaseUrl is resolved through DependencyService, so each platform supplies the
            // location that holds the bundled font.
            html.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            wvProduct.Source = html;



            //Visit Us Tab Section
            var gm = busInfo.GoogleMap;
            var ohList = busInfo.WorkingHour;
            // The Visit Us tab is removed only when both map data and working hours are null.
            if (gm == null && ohList ==null)
            {
                bussinessDetails.Children.Remove(tabVisitUs);
            }
            double lat;
            double lng;
            // The map area stays hidden until at least one entry with parseable coordinates adds a
            // pin.
            slMap.IsVisible = false;

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    if (gm != null)
                    {
                        Map objMap = new Map
                        {
                            IsShowingUser = false,
                            HeightRequest = 250,
                            WidthRequest = 960,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        // Every valid coordinate pair adds a pin and moves the region. The last
                        // valid pair sets the center, with a 2-mile radius. Entries whose Lat or
                        // Lng fail to parse are skipped silently.
                        foreach (var m in gm)
                        {
                            if (Double.TryParse(m.Lat, out lat))
                            {
                                if (Double.TryParse(m.Lng, out lng))
                                {
                                    objMap.MoveToRegion(
                                    MapSpan.FromCenterAndRadius(
                                                    new Position(lat, lng), Distance.FromMiles(2)));

                                    Position position = new Position(lat, lng);
                                    Pin pin = new Pin
                                    {
                                        Type = PinType.Place,
                                        Position = position,
                                        Label = busInfo.Name,
                                        Address = busInfo.Address
                                    };
                                    objMap.Pins.Add(pin);
                                    slMap.IsVisible = true;
                                }
                            }
                        }
                        // The map is added even when no pin was placed, but slMap then stays
                        // invisible.
                        slMap.Children.Add(objMap);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from map creation are shown to the user instead of ending the
                    // method, so the sections below still run.
                    await DisplayAlert("Error Message", ex.Message, "OK");
                }
            }

            if (ohList != null)
            {
                
                Label lblOpen = new Label();
                bool isSpecialClosed = false;

                slOpeningHour.Children.Add(new Label
                {
                    Text = "Working Hours",
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.PaleVioletRed,
                });

                Picker openingHourPicker = new Picker {Title="Opening Hour" };
                openingHourPicker.VerticalOptions = LayoutOptions.CenterAndExpand;

                foreach (var oh in ohList)
                {
                    // An entry with a non-empty Remark becomes the remark label instead of a
                    // picker item. Only the last such entry is kept.
                    if(oh.Remark.Length > 0)
                    {
                        isSpecialClosed = true;
                        lblOpen = new Label
                        {
                            Text = oh.Remark,
                            FontAttributes = FontAttributes.Italic,
                            FontFamily = "Zawgyi-One.ttf#Zawgyi-One",
                            FontSize = 14,
                            TextColor = Color.Green
                        };
                    }
                    else
                    {
                        // Day is parsed as an integer and cast to DayTypes, giving items such as
                        // "<DayName> <open> <closed>".
                        openingHourPicker.Items.Add(((DayTypes)Int32.Parse(oh.Day)).ToString() + " " + oh.Open + " " +oh.Closed);
                    }
                }

                // The count includes remark entries. With one entry, no picker is shown.
                if (ohList.Count > 1)
                {
                    // Today is preselected by matching the DayOfWeek name plus a space against the
                    // item prefixes. This works only where DayTypes names equal DayOfWeek names;
                    // with no match, FindIndex returns -1 and nothing is selected.
                    openingHourPicker.SelectedIndex = openingHourPicker.Items.ToList().FindIndex(i => i.StartsWith(System.DateTime.Now.DayOfWeek + " "));
                    slOpeningHour.Children.Add(openingHourPicker);
                }                                      
                 
                // The remark label is placed after the picker.
                if (isSpecialClosed)
                {
                    //recycle specialclosed flag for layout input 
                    slOpeningHour.Children.Add(lblOpen);
                }
            }           
           


            //Gallery Tab Section
            if(CrossConnectivity.Current.IsConnected)
            {
                // Without a connection, the gallery tab is never removed and the offline message
                // is shown instead.
                var videoLink = busInfo.VideoLink;
                var vidLink = "";
                var photoList = busInfo.Photos;

                if (videoLink == null && photoList == null)
                {
                    bussinessDetails.Children.Remove(tabGallery);
                }

                if (videoLink != null)
                {
                    // Only the first video link is used, and only when its Type is exactly
                    // "youtube".
                    if (videoLink[0].Type == "youtube")
                    {
                        vidLink = videoLink[0].Url.Replace("watch?v=", "embed/");
                        // A link ending "watch?v=ID&feature=youtu.be" becomes ".../embed/ID",
                        // which is the form that plays inside a WebView.
                        vidLink = vidLink.Replace("&feature=youtu.be", "");

                        // Saved so OnAppearing can restore the player after OnDisappearing blanks
                        // it.
                        youUrl = vidLink;

                        wvYoutube.Source = vidLink;
                        slYouTube.Children.Add(wvYoutube);
                    }

                }

                if (photoList != null)
                {
                    foreach (var p in photoList)
                    {
                        var postUrlTap = new TapGestureRecognizer();
                        postUrlTap.Tapped += (sender, e) =>
                        {
                            // The tapped photo and the whole list are passed, and each iteration
                            // captures its own p.
                            var imageView = new ImageFSView(p, photoList);
                            Navigation.PushAsync (imageView);
                        };

                        var postImage = new Image()
                        {
                            Source = new UriImageSource { Uri = new Uri(p.src), CachingEnabled = true, CacheValidity = new TimeSpan(5, 0, 0, 0) },
                            Aspect = Aspect.AspectFit,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            WidthRequest = 150,
                            HeightRequest = 200,
                            GestureRecognizers = { postUrlTap }
                        }; 

                        slPhoto.Children.Add(new PinchToZoomContainer { Content = postImage });
                    }
                }
            }
            else
            {
                lblMsg.Text = "No Internet Connection Available!";
                lblMsg.IsVisible = true;
            }
        }

        public void PhoneCall(string ph)
        {
            // Trims spaces and removes dashes, so " 09-555" dials "09555".
            var strPhone = ph.Trim().Replace("-", "");
            Device.OpenUri(new Uri(String.Format("tel:{0}", strPhone)));
        }

        /// <summary>
        /// Wraps the given source in an iframe that allows fullscreen, then places it in a minimal
        /// HTML page through BuildFinalHtml.
        /// </summary>
        public string BuildEmbedUrl(string videoSource)
        {
            var iframe = string.Format("<iframe src=\"{0}\" frameborder=\"0\" allowfullscreen></iframe>", videoSource);
            return BuildFinalHtml(iframe);
        }

        /// <summary>
        /// Puts the given markup inside bare html and body tags, with no styles or head.
        /// </summary>
        private string BuildFinalHtml(string iframe)
        {
            return string.Format("<html><body>{0}</body></html>", iframe);
        }
    }
}

/*
 * Contact page whose two labels respond to taps: the phone label starts a permission-checked call,
 * and the web label opens its own text as a URI. A call first checks the phone permission and asks
 * for it only when it is not already granted. It then hands the number, stripped to digits, to the
 * platform dialer service. Denial and any thrown exception end in an alert.
 */
namespace SelneRix.View
{
    using SelneRix.Contracts;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage
    {
        public ContactUs()
        {
            this.InitializeComponent();
            base.Title = "Contact Us";
            this.AddGestureRecognizers();
        }

        private void AddGestureRecognizers()
        {
            // Each tap reads the label's current text, so the number dialled follows whatever the
            // label shows at that moment.
            this.lblPhone.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => this.PhoneCall(this.lblPhone.Text)) });
            this.lblWS.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Device.OpenUri(new Uri(this.lblWS.Text))) });
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page pops itself off the
            // navigation stack instead of leaving it to default handling.
            base.Navigation.PopAsync();
            return true;
        }

        private async void PhoneCall(string ph)
        {
            try
            {
                PermissionStatus permissionState = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone);
                if (permissionState != PermissionStatus.Granted)
                {
                    Dictionary<Permission, PermissionStatus> results = await CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Phone });
                    // Only a result actually returned for Phone replaces the checked status;
                    // otherwise the earlier status stands.
                    if (results.ContainsKey(Permission.Phone))
                    {
                        permissionState = results[Permission.Phone];
                    }
                }
                if (permissionState == PermissionStatus.Granted)
                {
                    IDialer service = DependencyService.Get<IDialer>();
                    // With no registered IDialer, a granted call does nothing.
                    if (service != null)
                    {
                        // Every non-digit is removed, so "+95 (1) 234-567" is dialled as
                        // "951234567".
                        string digits = Regex.Replace(ph, "[^0-9]", "");
                        await service.DialAsync(digits);
                    }
                }
                else if (permissionState != PermissionStatus.Unknown)
                {
                    // Reached for any non-granted status except Unknown, which ends silently with
                    // no alert.
                    await base.DisplayAlert("Permission Denied", "Cannot call this number, try again.", "OK");
                }
            }
            catch (Exception ex)
            {
                await base.DisplayAlert("Error Message", ex.Message, "OK");
            }
        }
    }
}

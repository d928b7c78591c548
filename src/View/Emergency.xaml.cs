/*
 * Sets up an emergency-contacts page where tapping one of four layout elements starts a phone
 * call. The constructor builds the XAML controls and then attaches tap handlers, and each handler
 * passes a fixed number to one of two call routines. Both routines check the phone permission and
 * request it if needed, then get an IDialer from the DependencyService and dial. CallPhone asks
 * the user to confirm first, while PhoneCall cleans up the number and dials at once. A non-granted
 * status shows an alert, unless it is Unknown.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using SelneRix.Contracts;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Emergency : ContentPage
    {
        public Emergency()
        {
            InitializeComponent();
            // BindEmergency must run after InitializeComponent, because the named elements slPS,
            // slFS, slAmb and slEUN are set there.
            BindEmergency();
        }

        public void BindEmergency()
        {
            var policeTap = new TapGestureRecognizer();
            policeTap.Tapped += (sender, e) =>
            {
                CallPhone("199", "Police Station");
            };
            slPS.GestureRecognizers.Add(policeTap);


            var fireTap = new TapGestureRecognizer();
            fireTap.Tapped += (sender, e) =>
            {
                CallPhone("191", "Fire Station");
            };
            slFS.GestureRecognizers.Add(fireTap);


            var ambulanceTap = new TapGestureRecognizer();
            ambulanceTap.Tapped += (sender, e) =>
            {
                CallPhone("192", "Ambulance");
            };
            slAmb.GestureRecognizers.Add(ambulanceTap);

            var helplineTap = new TapGestureRecognizer();
            helplineTap.Tapped += (sender, e) =>
            {
                // This tap goes through PhoneCall, so no confirmation is shown, and the trailing
                // space in the literal is removed by the Trim there.
                PhoneCall("020000000 ");
            };
            slEUN.GestureRecognizers.Add(helplineTap);
        }



        /// <summary>
        /// As async void, this cannot be awaited by the tap handlers. Name is used only in the
        /// confirmation text.
        /// </summary>
        public async void CallPhone(string phoneNo, string Name)
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone);
                // The request runs only when the status is not Granted. The status is replaced
                // only if the returned dictionary has the Phone key, so otherwise the earlier
                // status is kept.
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Phone });

                    //Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Phone))
                        status = results[Permission.Phone];
                }

                if (status == PermissionStatus.Granted)
                {

                    // Dialing happens only on "Yes". If no IDialer is registered, Get returns null
                    // and nothing is dialed.
                    if (await DisplayAlert("Question?", "Are you sure want to call this " + Name + " phone!", "Yes", "No"))
                    {
                        var dialer = DependencyService.Get<IDialer>();
                        if (dialer != null)
                            await dialer.DialAsync(phoneNo);
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // Unknown skips this alert, so only the other non-granted statuses reach it.
                    await DisplayAlert("Permission Denied", "Cannot call this number, try again.", "OK");
                }
            }
            catch (Exception) { }
        }

        public async void PhoneCall(string ph)
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Phone });

                    //Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Phone))
                        status = results[Permission.Phone];
                }

                if (status == PermissionStatus.Granted)
                {
                    var dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                    {
                        // Trim runs before the hyphens are removed, and only hyphens are removed.
                        // For example, " 02-000 " becomes "02000".
                        string phoneNo = ph.Trim();
                        phoneNo = phoneNo.Replace("-", "");

                        await dialer.DialAsync(phoneNo);
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await DisplayAlert("Permission Denied", "Cannot call this number, try again.", "OK");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true for "Yes" and false for "No", the same choice CallPhone makes with its own
        /// prompt text.
        /// </summary>
        public async Task<bool> OnAlertYesNoClicked()
        {
            return await DisplayAlert("Question?", "Are you sure to call this phone!", "Yes", "No");
        }
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix.View
{
	/// <summary>
	/// The about page.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutUs : ContentPage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AboutUs"/> class.
		/// </summary>
		public AboutUs()
		{
			// Must run first, because lblmmrd is null until the XAML is loaded.
			InitializeComponent ();
			TapGestureRecognizer tapRecognizer = new TapGestureRecognizer ();
			tapRecognizer.Tapped+=(s,e)=> Device.OpenUri (new System.Uri("http://www.directory-publisher.example"));
			lblmmrd.GestureRecognizers.Add (tapRecognizer);
			Title="About Us";
		}

		/// <summary>
		/// Handles the back button by returning to the previous page.
		/// </summary>
		/// <returns>Always <c>true</c>.</returns>
		protected override bool OnBackButtonPressed ()
		{
			Navigation.PopAsync ();
			// Returning true suppresses the platform's default back handling, so only the pop
			// above runs.
			return true;
		}
	}
}

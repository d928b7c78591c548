/*
 * Content page whose layout comes from its compiled XAML alone.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class RootPageDetail : ContentPage
	{
		public RootPageDetail ()
		{
			InitializeComponent ();
		}
	}
}

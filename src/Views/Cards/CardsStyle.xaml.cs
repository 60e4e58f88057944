/*
 * Code-behind for a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views.Cards
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	[Preserve (AllMembers = true)]
	public partial class CardsStyle : ResourceDictionary
	{
		public CardsStyle ()
		{
			// Loads the resources declared in the XAML; without this call the dictionary stays
			// empty.
			InitializeComponent ();
		}
	}
}

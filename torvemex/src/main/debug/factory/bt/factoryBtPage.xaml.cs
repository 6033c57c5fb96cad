/*
 * Builds the factory Bluetooth debug page and hides its navigation bar.
 */
using Xamarin.Forms;

namespace torvemex.src.main.debug.factory.bt
{	
	public partial class factoryBtPage : ContentPage
	{	
		public factoryBtPage ()
		{
			InitializeComponent ();

			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}

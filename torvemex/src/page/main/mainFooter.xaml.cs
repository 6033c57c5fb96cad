/*
 * Xamarin.Forms footer view that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace torvemex.page.main
{
	public partial class mainFooter : ContentView
	{
		public mainFooter ()
		{
			InitializeComponent ();
		}	 
	}
}

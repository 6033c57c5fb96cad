/*
 * Loads the view's layout and takes no text or other setup.
 */
using Xamarin.Forms;

namespace torvemex.page.main.filter
{
	public partial class filterDate04 : ContentView
	{
		public filterDate04()
		{
			this.InitializeComponent();
		}
	}
}

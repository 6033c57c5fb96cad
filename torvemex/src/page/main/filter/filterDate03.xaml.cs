/*
 * Shows the given text in one label after loading the view's layout.
 */
using Xamarin.Forms;

namespace torvemex.page.main.filter
{
	public partial class filterDate03 : ContentView
	{
		public filterDate03(string text)
		{
			this.InitializeComponent();
			this.label.Text = text;

			this.Content.SizeChanged += (sender, e) => {
			};
		}
	}
}

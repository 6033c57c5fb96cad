/*
 * Sets the label text, then attaches a size-change handler that does nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.main.filter{
	public partial class filterDate01 : ContentView{

		public filterDate01 (string text)
		{
			InitializeComponent ();

			this.label.Text = text;

			base.Content.SizeChanged += (arg1, arg2) => {

			};
		}
	}
}

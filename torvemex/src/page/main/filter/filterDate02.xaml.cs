/*
 * Shows the given text in a main label and in four outline labels, which are resized against the
 * main label whenever the content changes size.
 */
using Xamarin.Forms;

namespace torvemex.page.main.filter
{
	public partial class filterDate02 : ContentView
	{

		public filterDate02(string text)
		{
			this.InitializeComponent();
			this.label.Text = text;
			this.outline1.Text = text;
			this.outline2.Text = text;
			this.outline3.Text = text;
			this.outline4.Text = text;

			// Each outline gets the main label's requested width or height, plus or minus one.
			this.Content.SizeChanged += (sender, e) => {
				this.outline1.WidthRequest = label.WidthRequest+1;
				this.outline2.WidthRequest = label.WidthRequest-1;
				this.outline3.HeightRequest = label.HeightRequest-1;
				this.outline4.HeightRequest = label.HeightRequest+1;
			};
		}
	}
}

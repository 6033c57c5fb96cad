/*
 * Shows the given text in a label turned a quarter turn, and places it after the content's first
 * size change gives the view real dimensions.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.main.filter{
	public partial class filterDate00 : ContentView{

		bool isInit;

		//constructer
		public filterDate00 (string text)
		{
			InitializeComponent ();

			this.label.Text = text;

			isInit = false;

			base.Content.SizeChanged += (arg1, arg2) => {

				if(isInit == false){
					init ();
					isInit = true;
				}
			};


		}

		void init(){
			this.label.Rotation = 270.0;

			AbsoluteLayout.SetLayoutFlags (label, AbsoluteLayoutFlags.None);

			// The width and height are swapped in the bounds because the rotation turns the
			// laid-out box about its centre.
			AbsoluteLayout.SetLayoutBounds (label, new Rectangle (
				(this.Width - this.Height) / 2 + (this.Width - label.Height) - label.Height * 0.5,
				(this.Height - this.Width) / 2 - (this.Height - label.Width) + 10,
				this.Height, this.Width));
		}
	}
}

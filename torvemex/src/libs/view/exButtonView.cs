/*
 * Button whose FontSizeCV is scaled to the screen width.
 */
using Xamarin.Forms;

namespace torvemex.libs.view
{
    public class exButtonView : Button
	{
		int fontsize;
		public int FontSizeCV{
			get{ return fontsize;}
			set{ fontsize = value; setFontSizeCV(fontsize);}
		}

        public exButtonView()
		{

		}

		private void setFontSizeCV(double size)
		{
			// Scales against a 640-wide baseline: ScreenWidth 320 with size 20 gives 10.
			this.FontSize = App.ScreenWidth / 640.0f * size;
		}
	}
}

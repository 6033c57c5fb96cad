/*
 * Editor with a width-scaled font size and a plain editorText property.
 */
using Xamarin.Forms;

namespace torvemex.libs.view
{
	public class exEditorView : Editor
	{
		int fontsize;
		public int FontSizeCV{
			get{ return fontsize;}
			set{ fontsize = value; setFontSizeCV(fontsize);}
		}
		public string editorText {get;set;}
		public exEditorView ()
		{
		}
		public void setFontSizeCV(double size)
		{
			// This method is public, so calling it directly sets FontSize without updating
			// FontSizeCV.
			this.FontSize = App.ScreenWidth / 640.0f * size;
		}
	}
}

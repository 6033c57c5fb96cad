/*
 * Entry with a width-scaled font size and a two-way bindable editorText value.
 */
using Xamarin.Forms;

namespace torvemex.libs.view
{
	public class exEntryView : Entry
	{
		/// <summary>
		/// A binding change runs this callback, which writes editorText back, and the getter reads
		/// the private field rather than the bindable value.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.Create("editorText", typeof(string), typeof(exEntryView),
			"",BindingMode.TwoWay,null, (bindable, oldValue, newValue) => { ((exEntryView)bindable).editorText = (string)newValue; }
		);

		int fontsize;
		string text;
		public int FontSizeCV{
			get{ return fontsize;}
			set{ fontsize = value; setFontSizeCV(fontsize);}
		}
		public string editorText {
			get{return text;} set { text = value; SetValue(ValueProperty, value); }
		}

		public exEntryView ()
		{

		}
		public void setFontSizeCV(double size)
		{
			this.FontSize = App.ScreenWidth / 640.0f * size;
		}
	}
}

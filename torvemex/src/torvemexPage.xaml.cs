/*
 * Page code-behind whose constructor only builds the page from its XAML markup.
 */
namespace torvemex
{
	public partial class torvemexPage : global::Xamarin.Forms.ContentPage
	{
		
		public torvemexPage ()
		{
			InitializeComponent ();
		}
	}
}

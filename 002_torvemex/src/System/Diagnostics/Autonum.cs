namespace System.Diagnostics
{
	/// <summary>
	/// This empty class stands in this namespace beside the page class.
	/// </summary>
	class Trace
	{
	}
}
namespace torvemex
{
	public partial class torvemexPage : global::Xamarin.Forms.ContentPage
	{
		
		/// <summary>
		/// The page is built from its XAML markup.
		/// </summary>
		public torvemexPage ()
		{
			InitializeComponent ();
		}
	}
}

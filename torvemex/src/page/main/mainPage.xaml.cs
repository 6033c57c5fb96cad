/*
 * Code-behind for the main page: loads its XAML and hides the navigation bar.
 */
using Xamarin.Forms;

namespace torvemex.page.main
{
	public partial class mainPage : ContentPage
	{
		public bool IsShow{get;set;}

		public mainPage(){
			InitializeComponent();
            NavigationPage.SetHasNavigationBar (this, false);
		}
    }
}

/*
 * Code-behind for the login page: loads its XAML and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin;

namespace torvemex.page.login
{
	public partial class loginPage : ContentPage
	{
		public loginPage ()
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar (this, false);
		}
	}
}

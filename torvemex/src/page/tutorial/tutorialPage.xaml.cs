/*
 * Tutorial page that builds its XAML layout and turns off the navigation bar.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using torvemex.src.main;

namespace torvemex.page.tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class tutorialPage : ContentPage
    {
        public tutorialPage()
        {

            InitializeComponent();

            // The flag is only read when the page sits inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);


        }

    }

}

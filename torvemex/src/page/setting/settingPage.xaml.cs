/*
 * Full-screen settings page without a navigation bar. settingHeader clears IsShow before popping
 * the page, and Reload forwards to class_settingCenter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using torvemex.page.setting.profile;
namespace torvemex.page.setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class settingPage : ContentPage
    {
        public bool IsShow{ get; set;}
        public settingPage(){
        	InitializeComponent();
        	NavigationPage.SetHasNavigationBar(this, false);	
        }
        public void Reload(){
            class_settingCenter.Reload();
        }
    }    
}

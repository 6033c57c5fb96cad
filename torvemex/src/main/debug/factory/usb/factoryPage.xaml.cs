/*
 * Code-behind for a XAML content page whose constructor only loads its compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.src.main.debug.factory.usb
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class factoryPage : ContentPage
    {
        public factoryPage()
        {
            InitializeComponent();
        }

    }
}

/*
 * Xamarin.Forms content view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using torvemex.libs.view;

namespace torvemex.page.tutorial
{
    public partial class tutorialBottom : ContentView
    {
        public tutorialBottom()
        {
            // Builds the XAML layout; named child elements exist only afterwards.
            InitializeComponent ();         
        }

    }
}

/*
 * Header view whose skip button leaves the tutorial by asking the sibling view named center to
 * open the main page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class tutorialHeader : ContentView
    {
        public tutorialHeader()
        {
            InitializeComponent();

            Skip.Text = "SKIP>";
            Skip.onImageBtn += delegate
            {
                // The lookup runs at tap time because Parent is still unset while the constructor
                // runs.
                var center = this.Parent.FindByName<tutorialCenter>("center");
                center.GotoMainPage();
            };
        }

        void TutorialSkip()
        {
        }


    }
}

using Xamarin.Forms;
using torvemex.libs.view;

namespace torvemex.page.main.filter
{
    public partial class filterNone : ContentView
    {
        bool test;
        public filterNone()
        {
            InitializeComponent();
            test = false;
            // SizeChanged fires on every resize; the test flag lets init run only on the first
            // one.
            this.Content.SizeChanged += (sender, e) =>
            {
                if (!test)
                {
                    this.init();
                    test = true;
                }
            };
        }

        private void init()
        {

        }
    }
}

using Xamarin.Forms;
using torvemex.libs.view;

namespace torvemex.page.main.filter
{
    public partial class filterNone : ContentView
    {
        bool isInit;
        public filterNone()
        {
            InitializeComponent();
            isInit = false;
            // SizeChanged fires on every resize; the isInit flag lets init run only on the first
            // one.
            this.Content.SizeChanged += (sender, e) =>
            {
                if (!isInit)
                {
                    this.init();
                    isInit = true;
                }
            };
        }

        private void init()
        {

        }
    }
}

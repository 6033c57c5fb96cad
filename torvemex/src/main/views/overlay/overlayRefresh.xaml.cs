/*
 * Code-behind for a refresh overlay whose cancel handler raises OnCancel so the page that holds it
 * can react to cancellation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.src.main.views.overlay
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class overlayRefresh : ContentView
    {
        public overlayRefresh()
        {
            this.InitializeComponent();
        }

        public delegate void onCancel();
        public event onCancel OnCancel;
		void onButtonCancel (object sender, EventArgs e)
		{
            OnCancel();
		}
    }
}

/*
 * Code-behind for a dismissable overlay view: the constructor wires a tap on the touch element,
 * which starts a 200 ms fade-out and, after a matching 0.2 second timer, raises onClose so the
 * owner can remove the view.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.src.main.views.overlay.help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class overlayHelp : ContentView
    {
        public event onClose onClose;

        public overlayHelp()
        {
            this.InitializeComponent();

            // 画面を初期化
            this.layoutInit();

        }

        // 画面を初期化
        public void layoutInit()
        {

            var taps = new TapGestureRecognizer();
            taps.Tapped += (object s, EventArgs e) =>
            {
                this.FadeTo(0, 200, Easing.Linear);
                this.layoutRemove();
            };
            this.touch.GestureRecognizers.Add(taps);

        }

        // 画面を削除
        public void layoutRemove()
        {

            // Clears the tap on touch, so a second tap during the fade does not close it again.
            this.touch.GestureRecognizers.Clear();

            Device.StartTimer(TimeSpan.FromSeconds(0.2), () => {

                this.onClose();
                // Returning false stops the timer after one run, so onClose fires once per close.
                return false;

            });

        }

    }
}

/*
 * Renders exButtonView as a standard Android button; the extra FontSizeCV and FontColor properties
 * push their values to the native control as soon as they are set, and element lifecycle events go
 * straight to the base renderer.
 */
using System.ComponentModel;
using Android.Widget;
using torvemex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Util;
using Android.Text;

[assembly: ExportRenderer(typeof(torvemex.libs.view.exButtonView), typeof(exButtonViewRenderer_android))]

namespace torvemex.Droid
{
    public class exButtonViewRenderer_android : ButtonRenderer
    {
        private int fontsize;//文字サイズ
        public int FontSizeCV
        {
            get { return fontsize; }
            set
            {
                fontsize = value;
                // The setter calls into Control, so it must only be used once the native button
                // exists, or a NullReferenceException follows.
                setFontSizeCV(fontsize);
            }
        }
        private int fontcolor;//文字色
        public int FontColor
        {
            get { return fontcolor; }
            set
            {
                fontcolor = value;
                setFontColor(fontcolor);
            }
        }
        public exButtonViewRenderer_android() : base()
        {
        }

        //Page読込や値が変更される度に、実行される。
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
        }
        //プロパティの変更
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
        public void setFontSizeCV(double size)
        {
            // The size is scaled relative to a 414-unit-wide screen, so 14 on a ScreenWidth of 828
            // becomes 28; TextView treats the float as scaled pixels.
            double settingSize = size / 414.0 * App.ScreenWidth;
            Control.TextSize = (float)settingSize;
        }
        public void setFontColor(int color)
        {
            Control.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
        }
    }
}

/*
 * Reports screen dimensions to the shared Xamarin.Forms code as the IDeviceProperty dependency.
 * Every method reads a static activity that initialize stores, so initialize must run before any
 * other call, or the methods fail with a null reference. Sizes come either as raw pixels from the
 * display metrics or in density-independent units, found by dividing pixels by the density factor.
 * The keyboard size takes the dp size and scales its height by the visible share of the display.
 * getDencity exposes the same factor statically so that renderers can turn dp values into pixels.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.Database;
using Java.IO;
using Android.Support.V4.App;
using Android.App;
using Java.Lang;
using Android.Content.PM;
using Point = Android.Graphics.Point;
using Android.Util;
using Android.Text.Format;
using Android.Hardware;

[assembly: Xamarin.Forms.Dependency(typeof(torvemex.Droid.DeviceProperty_android))]
namespace torvemex.Droid
{
    public class DeviceProperty_android : IDeviceProperty
    {
        /// <summary>
        /// The single activity shared by all instances, which the dependency service creates
        /// through the empty constructor; only initialize assigns it.
        /// </summary>
        private static Xamarin.Forms.Platform.Android.FormsAppCompatActivity m_app;

        public DeviceProperty_android()
        {
        }

        public static void initialize(object app)
        {
            // The cast throws InvalidCastException if the object passed is not a
            // FormsAppCompatActivity.
            m_app = (Xamarin.Forms.Platform.Android.FormsAppCompatActivity)app;
        }

        //画面サイズ(Px)
        public Xamarin.Forms.Size getScreenPxSize()
        {
            // Physical pixels of the current display metrics, so the values swap when the device
            // rotates.
            double width = m_app.Resources.DisplayMetrics.WidthPixels;
            double height = m_app.Resources.DisplayMetrics.HeightPixels;

            return new Xamarin.Forms.Size(width, height);
        }

        //(デバイスサイズ)
        //http://developer.android.com/intl/ja/guide/practices/screens_support.html#screen-independence
        public Xamarin.Forms.Size getScreenSize()
        {
            // 画面解像度取得
            Xamarin.Forms.Size size = this.getScreenPxSize();

            // デバイス密度取得
            double dencity = m_app.Resources.DisplayMetrics.Density;

            // 画面密度によるサイズを計算
            return new Xamarin.Forms.Size(size.Width / dencity, size.Height / dencity);
        }

        //アプリサイズ
        public Xamarin.Forms.Size getScreenAppSize()
        {

            // GetSize fills the point with the pixel size of the default display, which Android
            // reports as the area apps may use.
            Point point = new Point();
            ((Android.App.Activity)m_app).WindowManager.DefaultDisplay.GetSize(point);
            // デバイス密度取得
            double dencity = m_app.Resources.DisplayMetrics.Density;

            //ステータスバー高さ 25dpcm
            double statusbar = 25 * dencity;

            // 画面密度によるサイズを計算

            double width = point.X / dencity;
            // The status bar is assumed to be a fixed 25 dp. For example, at density 3 with point
            // (1080, 2000), statusbar is 75 px, width is 1080/3 = 360 and height is (2000 − 75)/3
            // ≈ 641.7.
            double height = (point.Y - statusbar) / dencity;
            return new Xamarin.Forms.Size(width, height);
        }
        //キーボード表示時のサイズ
        public Xamarin.Forms.Size getScreenKeyboradSize()
        {

            // 画面解像度取得
            Xamarin.Forms.Size size = this.getScreenSize();


            // The display height here is the denominator of the visible ratio below, and is taken
            // in pixels like the visible frame.
            Android.Views.Display display = ((Android.App.Activity)m_app).WindowManager.DefaultDisplay;
            Point ds = new Point();
            display.GetSize(ds);

            // Example: a dp height of 640 with ds.Y 1920 and a visible frame 1200 px tall gives
            // rate 0.625 and a height of 400 dp. The width is returned unchanged.
            Android.Graphics.Rect visible = new Android.Graphics.Rect();
            ((Android.App.Activity)m_app).Window.DecorView.GetWindowVisibleDisplayFrame(visible);
            // rate is the share of the display height that stays visible (above the keyboard);
            // the dp height is then scaled by it.
            double rate = (double)visible.Height() / (double)ds.Y;

            // 画面密度によるサイズを計算
            return new Xamarin.Forms.Size(size.Width, size.Height * rate);
        }

        /// <summary>
        /// Static, so code without an instance, such as exBoxViewRenderer_android, can convert dp
        /// to pixels. A density of 3 turns 10 dp into 30 px.
        /// </summary>
        public static double getDencity()
        {
            return m_app.Resources.DisplayMetrics.Density;
        }


    }
}

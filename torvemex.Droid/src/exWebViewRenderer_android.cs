/*
 * Renders exWebView as an Android WebView that can turn on an app cache and either carry cookies
 * across page loads or clear them, all through the process-wide CookieManager.
 */
using System.ComponentModel;
using torvemex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(torvemex.libs.view.exWebView), typeof(exWebViewRenderer_android))]
namespace torvemex.Droid
{
    public class exWebViewRenderer_android : WebViewRenderer
    {
        Android.Webkit.CookieManager cm;
        public exWebViewRenderer_android() : base()
        {
            // CookieManager.Instance is a single process-wide object, so every WebView in the app
            // shares these cookies.
            cm = Android.Webkit.CookieManager.Instance;
        }

        //Page読込や値が変更される度に、実行される。
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            var _View = (libs.view.exWebView)Element;
            // Detached: there is no element to configure.
            if (_View == null) return;
            //キャッシュする
            if (_View.IsCache == true)
            {
                Control.Settings.SetAppCacheEnabled(true);
                // The cache is limited to 8 MB under the app's cache directory.
                Control.Settings.SetAppCacheMaxSize(1024 * 1024 * 8);
                Control.Settings.SetAppCachePath(Context.CacheDir.AbsolutePath + "/webChache/");
            }
            //クッキーにセット
            var cookieStr = "";
            if (_View.IsCookie == true)
            {
                cm.SetAcceptCookie(true);
                if (Control.Url != null)
                {
                    // The cookie value read here is discarded.
                    cm.GetCookie(Control.Url);
                }

                // The Navigating handler saves the target URL's cookies into the local cookieStr,
                // and the Navigated handler writes them back; both handlers are added again each
                // time this branch runs.
                _View.Navigating += (sender, w) =>
                {
                    cookieStr = cm.GetCookie(w.Url);
                };
                _View.Navigated += (sender, w) =>
                {
                    cm.SetCookie(w.Url, cookieStr);
                };
            }
            else
            {
                // Because the manager is shared, this clears the cookies of every WebView in the
                // app, not just this one.
                cm.RemoveAllCookie();
                cm.RemoveSessionCookie();
            }

        }
        /// プロパティの変更
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
    }
}

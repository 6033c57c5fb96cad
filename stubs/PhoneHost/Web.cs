// The phone's web view, as a renderer runs it: a WebView that is shown, or whose Source changes,
// loads its address and tells the view (Navigating, Navigated). The pages it opens are the
// outside sign-in pages, which are not rebuilt here: plain stand-ins of Facebook's OAuth dialog
// (it sends a person who is not signed in to its login page; "signin" there sends the browser on
// to the app's redirect address with an access token) and of Twitter's authorize page (it shows
// the PIN of the request token).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Web
    {
        /// <summary>The address each web view shows now.</summary>
        static readonly ConditionalWeakTable<WebView, string> s_pages = new ConditionalWeakTable<WebView, string>();

        /// <summary>A renderer starts on the view's Source when it is shown and when Source changes.</summary>
        public static void Show(WebView web)
        {
            web.PropertyChanged += (s, e) => { if (e.PropertyName == WebView.SourceProperty.PropertyName) Load(web); };
            Load(web);
        }

        static void Load(WebView web)
        {
            var url = (web.Source as UrlWebViewSource)?.Url;
            if (url == null) return;
            // Facebook's dialog sends a browser that is not signed in to its login page.
            if (url.Contains("facebook.com/") && url.Contains("/dialog/oauth"))
                Navigate(web, "https://m.facebook.com/login.php?next=" + HttpUtility.UrlEncode(url));
            else Navigate(web, url);
        }

        static void Navigate(WebView web, string url)
        {
            s_pages.AddOrUpdate(web, url);
            var controller = (IWebViewController)web;
            controller.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url));
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
        }

        /// <summary>What the page shows a person, one line.</summary>
        public static string Describe(WebView web)
        {
            if (!s_pages.TryGetValue(web, out var url)) return "(web)";
            var uri = new Uri(url);
            var query = HttpUtility.ParseQueryString(uri.Query);
            if (uri.Host == "m.facebook.com" && uri.AbsolutePath == "/login.php")
                return "(web " + url + ") Facebook: log in to continue: signin";
            if (uri.Host == "api.twitter.com" && uri.AbsolutePath == "/oauth/authorize")
                return "(web " + url + ") Twitter: the app is authorized; enter this PIN in the app: " + CoreTweet.OAuth.PinOf(query["oauth_token"]);
            return "(web " + url + ")";
        }

        /// <summary>The person signs in on Facebook's login page: the browser goes on to the dialog's
        /// redirect address with an access token in its fragment.</summary>
        public static bool SignIn(IEnumerable<Element> shown)
        {
            foreach (var e in shown)
            {
                if (!(e is WebView web) || !s_pages.TryGetValue(web, out var url) || !url.StartsWith("https://m.facebook.com/login.php")) continue;
                var dialog = new Uri(HttpUtility.ParseQueryString(new Uri(url).Query)["next"]);
                var redirect = HttpUtility.ParseQueryString(dialog.Query)["redirect_uri"];
                var token = "EAA" + Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                Navigate(web, redirect + "#access_token=" + token + "&expires_in=5183999");
                return true;
            }
            return false;
        }
    }
}

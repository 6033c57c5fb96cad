/*
 * WebView carrying IsCookie and IsCache flags; this class only stores them.
 */
using Xamarin.Forms;

namespace torvemex.libs.view
{
	public class exWebView : WebView
	{
		public bool IsCookie{get;set;}
		public bool IsCache{get;set;}
		public exWebView ()
		{
		}
	}
}

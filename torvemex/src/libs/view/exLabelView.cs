/*
 * Label with a width-scaled font size that posts a GetSource message about itself; bytes given to
 * OnLabelSources go to OnGetLabelSource handlers.
 */
using System;
using Xamarin.Forms;

namespace torvemex.libs.view
{
	public class exLabelView : Label,IDisposable
	{
		public event OnSource OnGetLabelSource;
		public delegate void OnSource( byte[] buffer );
		int fontsize;
		public int FontSizeCV{
			get{ return fontsize;}
			set{ fontsize = value; setFontSizeCV(fontsize);}
		}
		public exLabelView ()
		{
		}
		~exLabelView()
		{

		}

		void IDisposable.Dispose()
		{
			// Drops any subscriptions this label holds for GetSource messages sent by exLabelView
			// instances.
			MessagingCenter.Unsubscribe<exLabelView> (this, "GetSource");
		}

		private void setFontSizeCV(double size)
		{
			this.FontSize = App.ScreenWidth / 640.0f * size;
		}
		public void GetSource() 
		{
			MessagingCenter.Send<exLabelView>( this, "GetSource");
		}

		internal void OnLabelSources( byte[] buf )
		{
			// This needs a handler attached, because there is no null check.
			OnGetLabelSource( buf );
		}

	}
}

/*
 * Image with tint, radius and blend settings that posts SetSource and GetSource messages about
 * itself; bytes passed to OnImageSources reach OnGetImageSource handlers.
 */
using System;
using Xamarin.Forms;

namespace torvemex.libs.view
{
	public class exImageView : Image,IDisposable
	{
		public event OnSource OnGetImageSource = null;
		public delegate void OnSource( byte[] buffer );
		public Xamarin.Forms.Color ImageColor{get;set;}
		public int ImageRadius{get;set;}
		public int FilterBlendType{get;set;}
		public float FilterBlendAlpha{get;set;}

		public exImageView ()
		{
		}

		~exImageView()
		{

		}

		void IDisposable.Dispose()
		{
		}

		public void SetSource( byte[] source )
		{
			MessagingCenter.Send<exImageView,byte[]>( this, "SetSource",source);
		}

		public void GetSource() 
		{
			MessagingCenter.Send<exImageView>( this, "GetSource");
		}

		internal void OnImageSources( byte[] buf )
		{
			// There is no null check here, so a handler must be attached first.
			OnGetImageSource( buf );
		}
	}

}

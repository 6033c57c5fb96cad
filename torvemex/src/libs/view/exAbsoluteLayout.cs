/*
 * AbsoluteLayout that posts a GetSource message about itself, and passes bytes given to
 * OnLayoutSources on to OnGetLayoutSource handlers.
 */
using System;
using Xamarin.Forms;

namespace torvemex.libs.view
{
	public class exAbsoluteLayout : AbsoluteLayout,IDisposable
	{
		public string name{get;set;}
		public event OnSource OnGetLayoutSource;
		public delegate void OnSource( byte[] buf );
		public int ImageRadius{get;set;}
		public exAbsoluteLayout()
		{
			OnGetLayoutSource = null;
		}

		~exAbsoluteLayout()
		{

		}

		/// <summary>
		/// Removes any subscriptions this layout holds for GetSource messages sent by
		/// exAbsoluteLayout instances.
		/// </summary>
		void IDisposable.Dispose()
		{
			MessagingCenter.Unsubscribe<exAbsoluteLayout> (this, "GetSource");
		}

		public void GetSource() 
		{
			MessagingCenter.Send<exAbsoluteLayout>( this, "GetSource");
		}
		public void ClearSourceEvent()
		{
            OnGetLayoutSource = null;
		}
		public void OnLayoutSources( byte[] buf )
		{
			// The call is null-conditional, so with no handler attached the buffer is dropped.
			OnGetLayoutSource?.Invoke( buf );
		}
	}
}

/*
 * BoxView with border and background image settings that posts a GetSource message about itself;
 * bytes passed to OnLabelSources reach OnGetLabelSource handlers.
 */
using Xamarin.Forms;

namespace torvemex.libs.view
{
	public class exBoxView : BoxView
	{
		public event OnSource OnGetLabelSource;
		public delegate void OnSource( byte[] buffer );
		/// <summary>
		/// One-way bindable property whose change callback writes the new value back through
		/// BackGroundImage.
		/// </summary>
		public static readonly BindableProperty BackGroundImageProperty =
			BindableProperty.Create ("BackGroundImage", typeof(RawImage), typeof(exBoxView), null,BindingMode.OneWay,null,(bindable, oldValue, newValue) => { ((exBoxView)bindable).BackGroundImage = (RawImage)newValue; });

		public RawImage BackGroundImage{ 
			get { return (RawImage)GetValue (BackGroundImageProperty); }
			set { SetValue (BackGroundImageProperty, value); }
		}

		public Xamarin.Forms.Color BorderColor { get; set; }
		public double BorderRadius{get;set;}
		public double BorderWidth{get;set;}
		public ImageSource BgImage{get;set;}

		public void GetSource() 
		{
			MessagingCenter.Send<exBoxView>( this, "GetSource");
		}

		public void OnLabelSources( byte[] buf )
		{
			// The event is invoked without a null check, so a handler must be attached before this
			// is called.
			OnGetLabelSource( buf );
		}
	}
}

/*
 * Lazily builds one shared overlay: a translucent black AbsoluteLayout that fills its parent, with
 * a white running spinner centred in it. An empty tap handler sits on the layout. IndicatorLayout
 * creates it on first access and returns that same instance afterwards.
 */
using Xamarin.Forms;
namespace torvemex
{
	public class UtilView
	{
		private static AbsoluteLayout indiLayout;
		public static AbsoluteLayout IndicatorLayout{
			get{
				if (indiLayout == null){
					indiLayout = indicatorInit();

				}
				return indiLayout;
			}
		}

		private static ActivityIndicator indicator;
		private static AbsoluteLayout indicatorInit()
		{
			// Alpha 136 out of 255 makes the black backdrop a little over half opaque.
			indiLayout = new AbsoluteLayout
			{
				BackgroundColor = Color.FromRgba(0, 0, 0, 136),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
			};
			indicator = new ActivityIndicator
			{
				 Color = Color.White,
				 IsRunning = true,
				 VerticalOptions = LayoutOptions.CenterAndExpand,
				 HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			//XY軸共に50%の位置に配置
			AbsoluteLayout.SetLayoutFlags(indiLayout, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(indiLayout, new Rectangle(0.5, 0.5, 1, 1));

			//XY軸共に50%の位置に配置
			AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.All);
			// Proportional bounds make the spinner half the overlay's width and height, centred.
			AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.5, 0.5, 0.5));
			indiLayout.Children.Add(indicator);

			var t = new TapGestureRecognizer();
			t.Tapped += (s, e) =>{
				//下位レイヤーでのタップ操作を無効化する為に空処理を登録しておく
			};
			indiLayout.GestureRecognizers.Add(t);

			return indiLayout;
		}
	}
}

using System;
using Xamarin.Forms;

namespace torvemex.libs.view
{
	/// <summary>
	/// バーコード読み取りカメラ. 読み取った値はレンダラーから OnCameraBarCode で届き、OnCameraBarCodeValue で通知する.
	/// </summary>
	public class exCameraView : View, CameraDelegate
	{
		public event Action<string> OnCameraBarCodeValue;

		public void OnCameraBarCode(String value)
		{
			OnCameraBarCodeValue?.Invoke(value);
		}
	}
}

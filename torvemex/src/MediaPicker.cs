/*
 * Opens the platform gallery or camera, with results going to the given IImagePicker, and checks a
 * picked item for errors.
 */
using Xamarin.Forms;

namespace torvemex
{
	public static class MediaPicker
	{
		public static void openGallery(IImagePicker d)
		{
			DependencyService.Get<IMediaPicker>().openGallery(d);
		}

		public static void openCamera(IImagePicker d)
		{
			DependencyService.Get<IMediaPicker>().openCamera(d);
		}

		/// <summary>
		/// Checks run in order: movie, unknown type, then missing buffer, so a movie with a null
		/// buffer reports the movie message. A null errorMsg means the item is usable.
		/// </summary>
		public static void commonErrorChecker(byte[] buf, e_MediaType type, out string errorMsg)
		{
			// エラーチェック
			if (type == e_MediaType.MOVIE)
			{
				errorMsg = "動画は選択できません。";
			}
			else if (type == e_MediaType.UNKNOWN)
			{
				errorMsg = "この画像形式は非対応です。";
			}
			else if (buf == null)
			{
				errorMsg = "画像が読み込めませんでした。";
			}
			else
			{
				errorMsg = null;
			}
		}
	}
}

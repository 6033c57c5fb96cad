/*
 * Writes and reads EXIF location, comment and timestamp data on image files by forwarding each
 * call to the platform IExifEdit implementation. Only the location write does work here: it turns
 * decimal degrees into the degree/minute/second rational strings EXIF GPS tags use.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace torvemex
{
	/// <summary>
	/// 画像のexif情報を編集クラス
	/// </summary>
	public static class ExifEdit
	{
		/// <summary>
		/// 写真と緯度経度情報を保存
		/// 引数:path(指定位置に写真を保存) ,lat(緯度), lug（経度）
		/// </summary>
		public static void WriteLocation(string path, double lat, double lug, string lattext = null, string lugtext = null)
		{
			// Passes both the signed decimal values and their unsigned rational forms to the
			// platform.
			DependencyService.Get<IExifEdit>().AddExifLocation(path, lat, lug, deg2Dms(lat), deg2Dms(lug));
		}

		/// <summary>
		/// 写真とコメントを保存
		/// 引数:(path,comment)
		/// </summary>
		public static void WriteComment(string path, string comment)
		{
			DependencyService.Get<IExifEdit>().AddExifComment(path, comment);
		}

		/// <summary>
		/// exifから緯度経度情報を読み出し
		/// </summary>
		public static Dictionary<string, string> ReadLocation(string path)
		{
			return DependencyService.Get<IExifEdit>().ReadExifLocation(path);
		}

		/// <summary>
		/// タイムスタンプ(yyyy:MM:dd HH:mm:ss)をexifに保存
		/// </summary>
		public static void WriteTimeStamp(string path, string timestamp, string format = "yyyy:MM:dd HH:mm:ss")
		{
			DependencyService.Get<IExifEdit>().AddExifTimeStamp(path, timestamp, format);
		}
		/// <summary>
		/// タイムスタンプ(yyyy:MM:dd HH:mm:ss)をexifから読み出す
		/// </summary>
		public static string ReadExifTimeStamp(string path, string format = "yyyy:MM:dd HH:mm:ss")
		{
			return DependencyService.Get<IExifEdit>().ReadExifTimeStamp(path, format);
		}

		public static string ReadComment(string path)
		{
			string userComment = DependencyService.Get<IExifEdit>().ReadExifComment(path);
			// A missing comment comes back as a single space, not null.
			if (userComment == null) return " ";
			return userComment;
		}

		private static string deg2Dms(double latlong)
		{
			// EXIF GPS values are unsigned; the hemisphere goes in the Ref tags.
			double latlong_d = System.Math.Abs(latlong);
			//緯度と経度の値の小数点以下を抽出し×60

			int lat_deg = (int)latlong_d;
			// Example: 10.515625 gives degrees 10 and minutes 30.9375, so minutes 30. Seconds are
			// 0.9375 × 60 = 56.25, stored as 5625000/100000, giving "10/1,30/1,5625000/100000".
			double min_d = (latlong_d - lat_deg) * 60;

			int lat_min = (int)min_d;
			// Seconds are truncated, not rounded, to five decimal places.
			int lat_sec = (int)(((min_d - lat_min) * 60) * 100000);

			return lat_deg + "/1" + "," + lat_min + "/1" + "," + lat_sec + "/100000";
		}
	}
}

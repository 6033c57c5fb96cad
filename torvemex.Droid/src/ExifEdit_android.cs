/*
 * Reads and writes GPS location, user comment and date tags in an image file's EXIF data through
 * Android's ExifInterface, and is registered as the Xamarin.Forms dependency for IExifEdit. Each
 * method opens its own ExifInterface on the path, so no state is shared between calls. Writes
 * reach the file only when SaveAttributes runs. Location reads turn rational degree/minute/second
 * text into decimal degrees through dms2Deg, and fall back to fixed coordinates when the file has
 * no latitude tag. Timestamp reads fall back to Storage.FileReadTimeStamp when the DateTime tag is
 * absent.
 */
using System;
using System.Collections.Generic;
using Android.Media; //Exiffでこいつ使ってる
using Java.Text;
[assembly: Xamarin.Forms.Dependency(typeof(torvemex.Droid.ExifEdit_android))]
namespace torvemex.Droid
{
	public class ExifEdit_android : IExifEdit
	{
		/// ExifのLatitude, Longitude を編集する
		public void AddExifLocation(string path, double lat, double lug, string latText  , string lugText )
		{
			// ReadOnlyなので以下の方法で編集可能なインスタンスを作成する。
			var exif = new ExifInterface(path);
            // latText is stored exactly as given, and ReadExifLocation later splits it with
            // dms2Deg, which needs the six-part rational form "d/dd,m/md,s/sd".
            exif.SetAttribute(ExifInterface.TagGpsLatitude, latText);
            // The hemisphere comes only from the sign of lat, so -33.9 gives "S" while 0 and any
            // positive value give "N"; the same rule picks "W" or "E" for the longitude.
            exif.SetAttribute(ExifInterface.TagGpsLatitudeRef, (lat < 0 ? "S" : "N") ?? "");
            exif.SetAttribute(ExifInterface.TagGpsLongitude, lugText);
            exif.SetAttribute(ExifInterface.TagGpsLongitudeRef, (lug < 0 ? "W" : "E") ?? "");
            // The SetAttribute calls only change the in-memory tags; the file is rewritten here.
            exif.SaveAttributes();
		}

		/// Exifのコメントを編集する
		public void AddExifComment(string path, string comment)
		{
			var exif = new ExifInterface(path);
            exif.SetAttribute(ExifInterface.TagUserComment, comment);
            exif.SaveAttributes();
		}

		/// Exifのタイムスタンプを編集する
		public void AddExifTimeStamp(string path, string timestamp, string format="yyyy:MM:dd HH:mm:ss")
		{
            var exif = new ExifInterface(path);
            var sdf = new SimpleDateFormat(format);
            // Parse throws a Java ParseException when timestamp does not match format, and then
            // nothing is saved; parsing and formatting with the same pattern normalises the text
            // before it is stored.
            var _date = sdf.Parse(timestamp);
            var to = sdf.Format(_date);

            // The same normalised string goes into all three date tags.
            exif.SetAttribute(ExifInterface.TagDateTime, to);
            exif.SetAttribute(ExifInterface.TagDateTimeOriginal, to);
            exif.SetAttribute(ExifInterface.TagDateTimeDigitized, to);

            exif.SaveAttributes();

		}

		/// Exifのファイルの緯度　経度を取得する
		public Dictionary<string, string> ReadExifLocation(string path)
		{
			var exif = new ExifInterface(path);
			
			// GetAttribute returns null for an absent tag.
			var lat = exif.GetAttribute( ExifInterface.TagGpsLatitude);
			var lug = exif.GetAttribute( ExifInterface.TagGpsLongitude);
			var dic = new Dictionary<string, string>(2);
            //Exifが取れていない場合は既定の座標をセットする。
            if (lat != null)
            {
                // Only lat is null-checked, and the sign comes from the Ref tags; for example, a
                // LatitudeRef of "S" with "35/1,30/1,0/1" gives "-35.5".
                dic["lat"] = (exif.GetAttribute(ExifInterface.TagGpsLatitudeRef) == "S" ? "-" : "") + dms2Deg(lat);
                dic["lug"] = (exif.GetAttribute(ExifInterface.TagGpsLongitudeRef) == "W" ? "-" : "") + dms2Deg(lug);
            }
            else
            {

                // These fixed strings are returned as they are when the file has no latitude tag.
                dic["lat"] = "35.7839101";
                dic["lug"] = "139.7075718";
            }
            return dic;
		}

		///Exifのファイルのコメントを取得する
		public string ReadExifComment(string path)
		{
			var exif = new ExifInterface(path);
			// A missing tag yields null, which the method passes straight back.
			var comment = exif.GetAttribute( ExifInterface.TagUserComment);

			if(comment != null)
				return comment;

			return null;
		}

		///Exifのファイルのタイムスタンプを取得する
		public string ReadExifTimeStamp(string path, string format="yyyy:MM:dd HH:mm:ss")
		{
			var exif = new ExifInterface(path);

            ///Picturelib libを使用すると
            ///exif.GetAttribute(ExifInterface.TagDateTime)がnullになる。。。なんでや
            ///Fileから取得.
            System.Diagnostics.Debug.WriteLine(exif.GetAttribute(ExifInterface.TagDateTime));
			// The tag is read again for the check and for parsing.
			if( exif.GetAttribute(ExifInterface.TagDateTime) != null)
			{
				var sdf = new SimpleDateFormat(format);
				// The stored tag text must match format or Parse throws; the default pattern
				// follows the EXIF "yyyy:MM:dd HH:mm:ss" layout.
				var _date = sdf.Parse(exif.GetAttribute(ExifInterface.TagDateTime));


				return sdf.Format(_date);
			}
            else
            {
				//picturelibではExifが取れていないので、Stream準拠で、ファイル作成日時をとる。
				return Storage.FileReadTimeStamp(path);
            }

		}


       /// <summary>
       /// Reads the EXIF rational form "d/dd,m/md,s/sd", e.g. "35/1,30/1,1800000/100000"; each
       /// value is divided by its own denominator.
       /// </summary>
       static string dms2Deg( String latlong)
		{
			// Splitting on both ',' and '/' yields six parts: numerator and denominator for
			// degrees, minutes and seconds; fewer parts throw IndexOutOfRangeException.
			var tmp = latlong.Split(',', '/');
			double deg = double.Parse(tmp[0]) / double.Parse(tmp[1]);//度
			double minDeg = double.Parse(tmp[2]) / double.Parse(tmp[3]);//分
			double secondDeg = double.Parse(tmp[4]) / double.Parse(tmp[5]);//秒
			// Minutes become degrees by dividing by 60, e.g. 30/1 gives 0.5.
			double SecondPart = minDeg / 60.0;//秒
			// 1800000/100000 is 18 s, i.e. 0.005 degrees.
			double thirdSecondDeg = secondDeg / 60.0 / 60;
			// For "35/1,30/1,1800000/100000" the sum is 35 + 0.5 + 0.005 = 35.505, formatted with
			// the current culture's decimal separator.
			return (deg + SecondPart + thirdSecondDeg).ToString();

		}
	}
}

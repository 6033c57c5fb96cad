/*
 * Wraps the platform IImageUtil image operations. RawImage carries encoded bytes with their width
 * and height, and scale- and fit-based resizing work out target sizes here from those dimensions.
 * Base64 and resource inputs are turned into bytes before decoding.
 */
using System;
using Xamarin.Forms;

namespace torvemex
{
	/// <summary>
	/// Image bytes paired with their dimensions; every operation returns a new instance.
	/// </summary>
	public class RawImage
	{
		public byte[] Buf { get; }
		public double Width { get; }
		public double Height { get; }

		public RawImage(byte[] buf, double w, double h)
		{
			Buf = buf;
			Width = w;
			Height = h;
		}
	}

	public static class ImageUtil
	{
		public static RawImage createRawImage(byte[] buf)
		{
			return DependencyService.Get<IImageUtil>().createRawImage(buf);
		}

		public static RawImage createRawImage(string base64)
		{
			return createRawImage(System.Convert.FromBase64String(base64));
		}

		public static RawImage createRawImageFromResource(string name, string ext = ".png")
		{
			return createRawImage(DependencyService.Get<IImageUtil>().GetDataFromResource(name, ext, "drawable"));
		}

		public static RawImage resize(RawImage image, double w, double h)
		{
			return DependencyService.Get<IImageUtil>().resize(
				image.Buf,
				w,
				h);
		}

		/// <summary>
		/// Both sides are multiplied by the same factor, keeping the aspect ratio.
		/// </summary>
		public static RawImage resize(RawImage image, double scale)
		{
			var w = image.Width * scale;
			var h = image.Height * scale;
			return resize(image, w, h);
		}

		public static RawImage resizeToFit(RawImage image, double w, double h)
		{
			// Tries fitting the width first and falls back to the height when the scaled height
			// would overflow. A 400×300 image into 200×200 gives scale 0.5 and 200×150. A 300×600
			// image gives 400 high at 0.667, so the scale becomes 200/600 and the result is
			// 100×200.
			var scale = w / image.Width;

			if (image.Height * scale > h)
			{
				scale = h / image.Height;
			}
			return resize(image, scale);
		}

		public static RawImage trim(RawImage image, double x, double y, double w, double h)
		{
			return DependencyService.Get<IImageUtil>().trim(
				image.Buf,
				x,
				y,
				w,
				h);
		}

		/// <summary>
		/// The second image is named, not given as bytes; it is loaded through GetResource before
		/// blending.
		/// </summary>
		public static byte[] BlendImage(byte[] data1, string data2, int type, double alpha, double scale = 1.0)
		{
			byte[] buf = GetResource(data2);
			return DependencyService.Get<IImageUtil>().BlendImage(data1, buf, type, alpha, scale);
		}

		public static byte[] BlendImage(byte[] data1, byte[] data2, int type, double alpha, double scale = 1.0)
		{
			return DependencyService.Get<IImageUtil>().BlendImage(data1, data2, type, alpha, scale);
		}

		public static byte[] GetResource(string file)
		{
			return DependencyService.Get<IImageUtil>().GetResource(file);
		}

		public static byte[] Triming(byte[] buf)
		{
			return DependencyService.Get<IImageUtil>().Triming(buf);
		}

		/// <summary>
		/// Classicデバイスからメッセージ受信
		/// </summary>
		/// <returns></returns>
		public delegate void onReadClassicDelegate(byte[] buffer);
	    
       public const int BLEND_NONE = 0;
        public const int BLEND_ADD = 1;
        public const int BLEND_MULTIPLY = 2;
        public const int BLEND_COLORDODGE = 3;
		public const int BLEND_NOMAL = 4;
		public const int BLEND_TRANSFER = 5;
		public const int BLEND_OVERLAY = 6;
	}
}

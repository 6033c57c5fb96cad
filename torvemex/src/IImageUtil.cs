/*
 * Platform image helpers: decode, resize and trim into RawImage, load resource bytes, and blend
 * two images.
 */
using System;

namespace torvemex
{
    public interface IImageUtil
    {
        RawImage createRawImage(Byte[] buf);

        RawImage resize(Byte[] buf, double w, double h);

        RawImage trim(Byte[] buf, double x, double y, double w, double h);

        Byte[] GetDataFromResource(string name, String ext, String type = "drawable");

        Byte[] GetResource(String file);

        Byte[] Triming(Byte[] data);

        /// <summary>
        /// scale may be omitted and is then 1.0.
        /// </summary>
        Byte[] BlendImage(Byte[] data1, Byte[] data2, int type, double alpha, double scale = 1.0);
    }
}

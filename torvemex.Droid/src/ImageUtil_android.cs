/*
 * Provides the Android side of IImageUtil, working on encoded image bytes: reading dimensions,
 * resizing, cropping, centre-square trimming, loading app resources and blending two images. Most
 * operations decode the bytes into an Android Bitmap or an Emgu CV Mat, transform it, re-encode it
 * as PNG or JPEG, and recycle or dispose the native buffers. The static context must be set
 * through initialize before GetDataFromResource is used; GetResource uses Application.Context
 * instead. BlendImageCV composes with an Android Canvas and Porter-Duff modes, while BlendImage
 * uses OpenCV arithmetic per blend type and builds the transfer look with the lookup-table helpers
 * HSFilter and Gannma.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.OS;
using Java.IO;


using Xamarin.Forms.Platform.Android;
using Android.Media;
using Emgu.CV;

using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using Java.Lang;

[assembly: Xamarin.Forms.Dependency(typeof(torvemex.Droid.ImageUtil_android))]
namespace torvemex.Droid
{
    public class ImageUtil_android : IImageUtil
    {
        /// <summary>
        /// Shared by every instance and null until initialize runs; GetDataFromResource
        /// dereferences it.
        /// </summary>
        private static Context m_context;

        public static void initialize(Context context)
        {
            ImageUtil_android.m_context = context;
        }

        public RawImage resize(byte[] buf, double w, double h)
        {
            if (buf == null)
            {
                return null;
            }

            Bitmap bitmap = createNativeImage(buf);
            // w and h are truncated to int, and filtering is bilinear; the result is always
            // re-encoded as PNG, whatever format the input had, and PNG ignores the quality value
            // 100.
            Bitmap resizedBitmap = Bitmap.CreateScaledBitmap(bitmap, (int)w, (int)h, /*filter*/true);
            MemoryStream stream = new MemoryStream();
            resizedBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            // The size is read before Recycle, because a recycled bitmap can no longer be queried.
            int width = resizedBitmap.Width;
            int height = resizedBitmap.Height;
            resizedBitmap.Recycle();
            byte[] buffer = stream.ToArray();
            stream.Close();
            bitmap.Recycle();
            bitmap = null;
            return new RawImage(buffer, width, height);
        }

        public RawImage createRawImage(byte[] buf)
        {
            if (buf == null) return null;
            BitmapFactory.Options options = new BitmapFactory.Options();
            // Only the header is read and no pixels are allocated; the returned RawImage keeps the
            // original bytes, and for undecodable input Android reports -1 for both dimensions.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeByteArray(buf, 0, buf.Length, options);

            return new RawImage(buf, options.OutWidth, options.OutHeight);
        }

        public RawImage trim(byte[] buf, double x, double y, double w, double h)
        {
            if (buf == null)
            {
                return null;
            }

            Bitmap bitmap = createNativeImage(buf);
            // The coordinates are truncated to int, and the rectangle must lie inside the bitmap
            // or CreateBitmap throws; the crop is re-encoded as JPEG.
            Bitmap trimedBitmap = Bitmap.CreateBitmap(bitmap, (int)x, (int)y, (int)w, (int)h);
            bitmap.Recycle();
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            trimedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            int width = trimedBitmap.Width;
            int height = trimedBitmap.Height;
            trimedBitmap.Recycle();
            trimedBitmap = null;
            byte[] buffer = stream.ToArray();
            stream.Close();
            return new RawImage(buffer, width, height);
        }

        public static Bitmap createNativeImage(byte[] buf)
        {
            if (buf == null) return null;
            // DecodeByteArray returns null when the bytes are not a decodable image.
            return BitmapFactory.DecodeByteArray(buf, 0, buf.Length);
        }

        public byte[] GetDataFromResource(string name, string ext, string type = "drawable")
        {
            // The resource is looked up by name and type in the app package; 0 means it was not
            // found, and the method then returns null.
            int resId = m_context.Resources.GetIdentifier(name, type, m_context.PackageName);
            if (resId == 0) return null;
            System.IO.Stream stream = m_context.Resources.OpenRawResource(resId);
            Java.IO.ByteArrayOutputStream buffer = new Java.IO.ByteArrayOutputStream();
            // The stream is copied in 10 KB chunks until Read returns 0, so the result holds the
            // raw resource bytes without decoding them.
            byte[] data = new byte[1024 * 10];
            int len = 0;
            while ((len = stream.Read(data, 0, data.Length)) > 0)
            {
                buffer.Write(data, 0, len);
            }
            stream.Close();

            return buffer.ToByteArray();
        }


        public byte[] GetResource(string file)
        {

            // Application.Context is used here, so this path works even if initialize was never
            // called.
            int resId = Application.Context.Resources.GetIdentifier(file, "drawable", Application.Context.PackageName);

            if (resId == 0) return null;
            Bitmap image = BitmapFactory.DecodeResource(Application.Context.Resources, resId);
            using (MemoryStream stream = new MemoryStream())
            {
                // The output format is JPEG only when the name contains ".jpg"; every other name
                // is encoded as PNG, even if the source was a JPEG.
                if (file.Contains(".jpg"))
                {
                    image.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                }
                else
                {
                    image.Compress(Bitmap.CompressFormat.Png, 100, stream);
                }

                image.Recycle();

                return stream.ToArray();
            }

        }

        public byte[] Triming(byte[] data)
        {
            var decoder = BitmapRegionDecoder.NewInstance(data, 0, data.Length, true);

            var rect = new Android.Graphics.Rect(0, 0, decoder.Width, decoder.Height);//全体の幅高さ
            // The side is the shorter edge capped at 1024; for a 3000x2000 image the side is 1024
            // and the region starts at (988, 488), which centres the square.
            int side = 0;
            if (rect.Width() < rect.Height()) {
                side = rect.Width();
            }
            else
            {
                side = rect.Height();
            }
            if (side > 1024)
            {
                side = 1024;
            }
            Android.Graphics.Rect trimRect = new Android.Graphics.Rect(0, 0, side, side);
            Android.Graphics.Point trimCenter = new Android.Graphics.Point(rect.Width() / 2 - trimRect.Width() / 2, rect.Height() / 2 - trimRect.Height() / 2);
            Android.Graphics.Rect trimCenterRect = new Android.Graphics.Rect(trimCenter.X, trimCenter.Y, trimCenter.X + trimRect.Width(), trimCenter.Y + trimRect.Height());
            Bitmap srcImage = decoder.DecodeRegion(trimCenterRect, null);
            // The decoder is released once the single region has been decoded.
            decoder.Recycle();
            using (MemoryStream stream = new MemoryStream())
            {
                srcImage.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                srcImage.Recycle();

                return stream.ToArray();
            }
        }

        public byte[] BlendImageCV(byte[] data1, byte[] data2, int type, double alpha)
        {

            if (type == ImageUtil.BLEND_NONE)
            {
                // BLEND_NONE hands back the caller's own data1 array without copying it.
                return data1;

            }

            Bitmap beforeimage = Android.Graphics.BitmapFactory.DecodeByteArray(data1, 0, data1.Length);
            Bitmap layerimage = Android.Graphics.BitmapFactory.DecodeByteArray(data2, 0, data2.Length);
            Bitmap dstImage;

            // These factors stretch the layer to the base size; a 1000x500 base with a 500x500
            // layer gives 2.0 and 1.0.
            float scaleWidth = (float)(beforeimage.Width) / (float)(layerimage.Width);
            float scaleHeight = (float)(beforeimage.Height) / (float)(layerimage.Height);
            // The output is ARGB_8888 at the base size, and the base is drawn fully opaque first.
            dstImage = Bitmap.CreateBitmap(beforeimage.Width, beforeimage.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(dstImage);

            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Alpha = 255; //貼る前の画像の透明度を設定  
            canvas.DrawBitmap(beforeimage, 0, 0, paint);
            // alpha is expected in the range 0 to 1; 0.5 becomes a paint alpha of 127.
            paint.Alpha = (int)(alpha * 255); //重ねて貼るほうの画像の透明度を設定  
            // BLEND_ADD maps to Add, BLEND_MULTIPLY to Darken and BLEND_COLORDODGE to Screen; any
            // other type keeps the default source-over drawing.
            if (type == ImageUtil.BLEND_ADD)
            {
                paint.SetXfermode(new Android.Graphics.PorterDuffXfermode(Android.Graphics.PorterDuff.Mode.Add));

            }
            else if (type == ImageUtil.BLEND_MULTIPLY)
            {
                paint.SetXfermode(new Android.Graphics.PorterDuffXfermode(Android.Graphics.PorterDuff.Mode.Darken));

            }
            else if (type == ImageUtil.BLEND_COLORDODGE)
            {
                paint.SetXfermode(new Android.Graphics.PorterDuffXfermode(Android.Graphics.PorterDuff.Mode.Screen));

            }

            // The scale is applied after the base has been drawn, so only the layer is stretched.
            canvas.Scale(scaleWidth, scaleHeight);
            canvas.DrawBitmap(layerimage, 0, 0, paint);

            beforeimage.Recycle();
            layerimage.Recycle();

            using (MemoryStream stream = new MemoryStream())
            {
                dstImage.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                dstImage.Recycle();

                return stream.ToArray();

            }
        }

        private async Task<Bitmap> GetBitmapAsync(Xamarin.Forms.ImageSource source)
        {
            // GetHandler returns null for unrecognised source types, and the await would then
            // throw NullReferenceException.
            Xamarin.Forms.Platform.Android.IImageSourceHandler handler = GetHandler(source);
            var context = Xamarin.Forms.Forms.Context;


            return await handler.LoadImageAsync(source, context);
        }


        private Xamarin.Forms.Platform.Android.IImageSourceHandler GetHandler(Xamarin.Forms.ImageSource source)
        {
            Xamarin.Forms.Platform.Android.IImageSourceHandler returnValue = null;
            if (source is Xamarin.Forms.UriImageSource)
            {
                returnValue = new Xamarin.Forms.Platform.Android.ImageLoaderSourceHandler();
            }
            else if (source is Xamarin.Forms.FileImageSource)
            {
                returnValue = new Xamarin.Forms.Platform.Android.FileImageSourceHandler();
            }
            else if (source is Xamarin.Forms.StreamImageSource)
            {
                returnValue = new Xamarin.Forms.Platform.Android.StreamImagesourceHandler();
            }
            return returnValue;
        }


        /// <summary>
        /// Both inputs are decoded again with OpenCV and resized to the base size times scale, then
        /// combined according to type and encoded as JPEG.
        /// </summary>
        public byte[] BlendImage(byte[] data1, byte[] data2, int type, double alpha, double scale = 1f)
        {
            if (type == ImageUtil.BLEND_NONE)
            {
                return data1;

            }
            var beforeBitmap = Android.Graphics.BitmapFactory.DecodeByteArray(data1, 0, data1.Length);
            // The Bitmap decode is used only for the base size; the pixels are decoded again below
            // with Imdecode.
            var beforeimage = beforeBitmap.ToMat();
            beforeBitmap.Recycle();
            var beforeSize = beforeimage.Size;
            // For a 1920x1080 base, a scale of 0.5 gives a target of 960x540, and both images are
            // resized to it.
            beforeSize.Width = (int)(beforeSize.Width * scale);
            beforeSize.Height = (int)(beforeSize.Height * scale);
            var beforeImageRGB = new Mat(beforeimage.Size, DepthType.Cv8U, 4);


            ///Matの時は　Imageの時や、BitmapのCreateScaledBitmapみたいに
            /// filter をかましてからResizeすると動画がすさまじく粗くなる。。。
            /// Filter なし。
            /// AndroidBitmapメソッドと、
            /// EmguCVのImreadModes.Unchangedのをつかってんだから、
            /// 4channelのARGBまで読み込めてもいいと思う。
            /// でも、色が付となることがある。。。。。4chだと。
            /// 3chだと色は問題ないが、Alpha値が使えないので、deepbrezeが使えなくて、透明性が使えない。。。。
            /// またはAlpha値を244に固定して、透明度調整をする。。。。。

            CvInvoke.Imdecode(data1, ImreadModes.Unchanged, beforeImageRGB);
            CvInvoke.CvtColor(beforeImageRGB, beforeImageRGB, ColorConversion.Bgr2Bgra);
            CvInvoke.Resize(beforeImageRGB, beforeImageRGB, beforeSize);

            var layerimageRGBA = new Mat(beforeimage.Size, DepthType.Cv8U, 4);
            CvInvoke.Imdecode(data2, ImreadModes.Unchanged, layerimageRGBA);
            // The layer is resized to the same target so that the element-wise operations below
            // line up pixel for pixel.
            CvInvoke.Resize(layerimageRGBA, layerimageRGBA, beforeSize);
            // For 8-bit Mats ElementSize equals the channel count, so any value other than 4 means
            // the layer has no alpha channel and gets one.
            if (layerimageRGBA.ElementSize != 4)
            {
                CvInvoke.CvtColor(layerimageRGBA, layerimageRGBA, ColorConversion.Bgr2Bgra);

            }

            var dstImage = new Mat(beforeSize, DepthType.Cv8U, 4);
            //通常
            if (type == ImageUtil.BLEND_ADD)
            {

                // Each channel becomes before + layer*alpha + 1, saturated to 255; before 200,
                // layer 100 and alpha 0.5 give 251.
                CvInvoke.AddWeighted(beforeImageRGB, 1, layerimageRGBA, alpha, 1.0f, dstImage);

            }
            else if (type == ImageUtil.BLEND_MULTIPLY)
            {   ///CvInvokeを使うと、画像が巨大すぎて黒くなってしまう。。。
                /// EmguCVのImageのOperatorで演算してもいいのだが、
                /// https://stackoverflow.com/questions/8401843/opencv-blending-modes-vs-gimp-2-6
                /// の半透明のMultiplyみたいなのを試したりしていたので、
                /// CvInvokeの時みたいに、newImageいれていたら、メモリがやばかった(Mat)使用してReduce
                beforeImageRGB.ConvertTo(beforeImageRGB, DepthType.Cv32F, 1.0 / 1.0);
                // Converting to 32-bit float keeps the product from saturating at 255 before it is
                // scaled.
                layerimageRGBA.ConvertTo(layerimageRGBA, DepthType.Cv32F, 1.0 / 1.0);
                dstImage.ConvertTo(dstImage, DepthType.Cv32F, 1.0 / 1.0);
                // The scale 0.004 is close to 1/255, so before 200, layer 100 and alpha 1 give 80;
                // the alpha channel is multiplied as well.
                CvInvoke.Multiply(beforeImageRGB, layerimageRGBA, dstImage, 0.004 * alpha);

            }
            else if (type == ImageUtil.BLEND_COLORDODGE)
            {
                // This branch uses the same weighted sum as BLEND_ADD.
                CvInvoke.AddWeighted(beforeImageRGB, 1, layerimageRGBA, alpha, 1.0f, dstImage);

            }
            else if (type == ImageUtil.BLEND_NOMAL)
            {
                // The resized base is returned unchanged, and the layer plays no part.
                dstImage = beforeImageRGB;
            }
            else if (type == ImageUtil.BLEND_TRANSFER)
            {
                //まず、個々のチャンネルにかけて、一番影部分の調整をする。
                Mat[] ret = beforeImageRGB.Split();
                // The channels are in B, G, R, A order; blue is remapped to the output range 0 to
                // 203 (-53+256), red is clipped to the input range 12 to 215, and alpha stays as
                // it is.
                ret[0] = HSFilter(ret[0], 0, 255, 0, -53 + 256);
                ret[1] = HSFilter(ret[1], 0, 255, 0, 255);
                ret[2] = HSFilter(ret[2], 12, 215, 0, 255);
                Mat mat = new Mat();
                using (Emgu.CV.Util.VectorOfMat vmat = new Emgu.CV.Util.VectorOfMat(ret))
                {
                    CvInvoke.Merge(vmat, mat);
                }
                // A second level pass clips all channels to the input range 15 to 237.
                Mat beforeImage = HSFilter(mat, 15, 237, 0, 255);

                //HSVに変換して、彩度と明度を調整する。
                Mat hsvImage = new Mat();
                CvInvoke.CvtColor(beforeImage, hsvImage, ColorConversion.Bgr2Hsv);

                ///今度は　ガンマ操作で、ヒストグラム操作をして、色味を別機に出す。　明暗差と補色
                //ガンマ操作関数でそれぞれの彩度が高いところと、彩度低いところが復活！！！
                Mat[] lastRetVal = hsvImage.Split();
                // A gamma of 0.7 gives an exponent of about 1.43 and lowers saturation (128
                // becomes 95), while 1.4 gives about 0.71 and raises value (128 becomes 155).
                lastRetVal[1] = Gannma(lastRetVal[1], 0.7);
                lastRetVal[2] = Gannma(lastRetVal[2], 1.4);
                using (Emgu.CV.Util.VectorOfMat vmat = new Emgu.CV.Util.VectorOfMat(lastRetVal))
                {
                    CvInvoke.Merge(vmat, dstImage);
                }
                // The HSV result is converted back to BGR in place, replacing the dstImage
                // allocated earlier.
                CvInvoke.CvtColor(dstImage, dstImage, ColorConversion.Hsv2Bgr);

            }
            else if (type == ImageUtil.BLEND_OVERLAY)
            {

                // Both images are normalised to 0 to 1 so that the layer alpha can act as a mixing
                // weight.
                beforeImageRGB.ConvertTo(beforeImageRGB, DepthType.Cv32F, 1.0 / 1.0);
                layerimageRGBA.ConvertTo(layerimageRGBA, DepthType.Cv32F, 1.0 / 1.0);
                Emgu.CV.Image<Bgra, float> rgbBeforeimage = beforeImageRGB.ToImage<Bgra, float>() / 255;
                Emgu.CV.Image<Bgra, float> rgbLayerimage = layerimageRGBA.ToImage<Bgra, float>() / 255;
                for (int y = 0; y < rgbLayerimage.Rows; y++)
                {
                    for (int x = 0; x < rgbLayerimage.Cols; x++)
                    {
                        // Where the layer alpha is positive, it is composited over the base; base
                        // 0.8, layer 0.2 and layer alpha 0.5 give 0.5, and the output alpha is
                        // always set to 1.
                        if (rgbLayerimage.Data[y, x, 3] > 0)
                        {
                            rgbBeforeimage.Data[y, x, 0] = (float)(rgbBeforeimage.Data[y, x, 0] * (1.0 - rgbLayerimage.Data[y, x, 3]) + rgbLayerimage.Data[y, x, 0] * rgbLayerimage.Data[y, x, 3]);
                            rgbBeforeimage.Data[y, x, 1] = (float)(rgbBeforeimage.Data[y, x, 1] * (1.0 - rgbLayerimage.Data[y, x, 3]) + rgbLayerimage.Data[y, x, 1] * rgbLayerimage.Data[y, x, 3]);
                            rgbBeforeimage.Data[y, x, 2] = (float)(rgbBeforeimage.Data[y, x, 2] * (1.0 - rgbLayerimage.Data[y, x, 3]) + rgbLayerimage.Data[y, x, 2] * rgbLayerimage.Data[y, x, 3]);
                            rgbBeforeimage.Data[y, x, 3] = 1;

                        }
                        else
                        {
                            rgbBeforeimage.Data[y, x, 3] = 1;
                        }
                    }
                }

                // Scaling by 255 returns the values to the 8-bit range, and the conversion to
                // 8-bit below saturates any excess.
                dstImage = (rgbBeforeimage * 255).Mat;

            }


            // The result is converted back to 8 bits with saturation and encoded as JPEG at
            // quality 95, which drops any alpha channel.
            dstImage.ConvertTo(dstImage, DepthType.Cv8U, 1.0);
            Emgu.CV.Util.VectorOfByte VB = new Emgu.CV.Util.VectorOfByte();
            var setting = new KeyValuePair<Emgu.CV.CvEnum.ImwriteFlags, int>(Emgu.CV.CvEnum.ImwriteFlags.JpegQuality, 95);
            CvInvoke.Imencode(".jpg", dstImage, VB, setting);

            beforeimage.Dispose();
            beforeImageRGB.Dispose();
            layerimageRGBA.Dispose();
            dstImage.Dispose();
            beforeImageRGB = null;
            layerimageRGBA = null;
            dstImage = null;

            // The encoded bytes are copied out before the native vector is disposed.
            using (VB)
            {
                return VB.ToArray();
            }
        }


        /// <summary>
        /// The table entry for n is (n/255)^(1/gammma)*colorVal, truncated to a byte; LUT then maps
        /// every 8-bit pixel through it.
        /// </summary>
        Mat Gannma(Emgu.CV.Mat photo, double gammma, byte colorVal = 255)
        {

            double gainma = 1.0 / gammma;
            Emgu.CV.Mat lookUpTable = new Mat(1, 256, DepthType.Cv8U, 1);
            byte[] bytes = new byte[256];
            for (int n = 0; n < bytes.Length; n++)
            {
                double br = (System.Math.Pow(1.0 * n / 255, gainma) * colorVal);
                bytes[n] = (byte)br;
            }
            lookUpTable.SetTo(bytes);
            Emgu.CV.Mat outPhoto = new Mat();
            CvInvoke.LUT(photo, lookUpTable, outPhoto);
            return outPhoto;
        }

        /// <summary>
        /// Inside [lowinput, upinput] the value becomes lowoutput + n*(upoutput-lowoutput)/255,
        /// measured from 0 and not from lowinput; above the range it becomes upoutput and below it
        /// lowoutput. With bounds 12 to 215 and a full output range, 100 stays 100, 230 becomes 255
        /// and 5 becomes 0.
        /// </summary>
        Mat HSFilter(Emgu.CV.Mat photo, double lowinput = 0, double upinput = 255, double lowoutput = 0, double upoutput = 255)
        {
            double interval = (upoutput - lowoutput) / 255.0;
            Emgu.CV.Mat lookUpTable = new Mat(1, 256, DepthType.Cv8U, 1);
            byte[] bytes = new byte[256];
            for (int n = 0; n < bytes.Length; n++)
            {
                if (lowinput <= n && upinput >= n)
                {
                    bytes[n] = (byte)(lowoutput + (interval) * n);
                }
                else if (upinput <= n)
                {
                    bytes[n] = (byte)(upoutput);
                }
                else if (lowinput >= n)
                {
                    bytes[n] = (byte)(lowoutput);
                }
                else
                {
                    bytes[n] = (byte)(n);
                }

            }
            lookUpTable.SetTo(bytes);
            Emgu.CV.Mat outPhoto = new Mat();
            CvInvoke.LUT(photo, lookUpTable, outPhoto);
            return outPhoto;
        }

    }
}

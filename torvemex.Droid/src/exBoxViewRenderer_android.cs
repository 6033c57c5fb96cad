/*
 * Custom Android renderer for exBoxView. It draws a rounded box with a fill colour, an optional
 * border and an optional background image, and clips the image to the rounded corners with an
 * alpha mask. Draw converts BorderRadius from dp to pixels with DeviceProperty_android.getDencity
 * and caps it at half the inner height. The mask bitmap is cached between draws and rebuilt only
 * when the view size or radius changes. A change to the image or background colour triggers a
 * redraw, and a "GetSource" message from the element makes the renderer capture itself as PNG
 * bytes and return them through OnLabelSources.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using torvemex.libs.view;
using System.ComponentModel;
using Xamarin.Forms;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(exBoxView), typeof(torvemex.Droid.exBoxViewRenderer_android))]
namespace torvemex.Droid
{
    public class exBoxViewRenderer_android : BoxRenderer
    {
        //保存したマスク画像
        private Bitmap m_maskImg;
        //マスク画像のサイズと角丸
        private Size m_maskSize;
        /// <summary>
        /// m_maskSize and m_maskRadius record what the cached mask was built for, so Draw can tell
        /// when it must rebuild it.
        /// </summary>
        private float m_maskRadius;

        //アルファマスクを作る
        private Bitmap makeMaskRectAngle(Size size, float radius, bool antialias = true)
        {
            //マスク画像のサイズを作る
            int w = (int)(size.Width + 0.5);    //四捨五入
            // Rounds half up, so 100.4 becomes 100 and 100.5 becomes 101.
            int h = (int)(size.Height + 0.5);   //四捨五入

            //画像作る
            Bitmap mask = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb4444);
            // Argb4444 keeps 4 bits of alpha per pixel, enough for a mask and half the memory of
            // Argb8888.
            Canvas canvas = new Canvas(mask);
            Paint paint = antialias ? new Paint(PaintFlags.AntiAlias) : new Paint();
            paint.SetStyle(Paint.Style.Fill);

            //画像を透明で塗りつぶす
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
            paint.Color = Android.Graphics.Color.Transparent;
            RectF rect = new RectF(0, 0, w, h);
            // The Clear mode makes every pixel fully transparent, whatever the paint colour.
            canvas.DrawRect(rect, paint);

            //角丸四角を書く
            paint.Color = Android.Graphics.Color.Black;
            paint.SetXfermode(null);
            // Only the rounded rectangle becomes opaque. It covers the whole bitmap, not the
            // border-inset rectangle that Draw uses.
            canvas.DrawRoundRect(rect, radius, radius, paint);
            return mask;
        }

        //アルファマスクをかける
        //img  : かける対象の画像
        //mask : アルファマスク画像
        private Bitmap makeMaskedImage(Bitmap img, Bitmap mask)
        {
            // The result has the image's size, and the mask is drawn at the origin, so the two are
            // expected to match in size.
            Bitmap masked = Bitmap.CreateBitmap(img.Width, img.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(masked);
            Paint paint = new Paint(PaintFlags.AntiAlias);
            // DstIn keeps the image pixels only where the mask is opaque and scales them by its
            // alpha, which cuts out the rounded corners.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.DstIn));
            canvas.DrawBitmap(img, 0, 0, null);
            canvas.DrawBitmap(mask, 0, 0, paint);
            paint.SetXfermode(null);
            return masked;
        }

        //描画
        public override void Draw(Canvas canvas)
        {
            // Width and Height are the view's pixel size. BorderWidth is used as pixels without
            // density scaling.
            exBoxView bv = (exBoxView)Element;

            using (var paint = new Paint())
            {
                ////各座標
                RectF rect = new RectF(
                    (float)bv.BorderWidth, (float)bv.BorderWidth,
                    (float)(Width - bv.BorderWidth),
                    (float)(Height - bv.BorderWidth));
                // Example: Width 200, Height 100 and BorderWidth 2 give a rect of (2, 2, 198, 98),
                // and size (200, 100) is the key for the cached mask.
                Size size = new Size(Width, Height);

                ////現在のスケール
                double dencity = DeviceProperty_android.getDencity();
                // With BorderRadius 10 at density 3, radius is 30. The cap below is 96/2 = 48, so
                // 30 stays and 60 would drop to 48.
                float radius = (float)bv.BorderRadius * (float)dencity;

                ////角丸最大値(縦幅の半分が理論上の最大値だが、大分減らさないと窮屈になる
                float max = rect.Height() / 2;
                if (radius > max) { radius = max; }

                ////ボックスをいろで塗る
                paint.Color = bv.BackgroundColor.ToAndroid();
                canvas.DrawRoundRect(rect, radius, radius, paint);

                //ボーダーを書く
                if (bv.BorderWidth > 0)
                {
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.StrokeWidth = (float)bv.BorderWidth;
                    paint.Color = bv.BorderColor.ToAndroid();
                    paint.AntiAlias = true;
                    // A stroke is centred on the rect edge, so half the border width lies outside
                    // the fill.
                    canvas.DrawRoundRect(rect, radius, radius, paint);
                }

                //ボックス内部に画像がある場合は書く
                if (bv.BackGroundImage != null)
                {
                    // The image is resized to the view's full pixel size and drawn at the origin
                    // over the fill and border, hiding them where it is opaque.
                    Bitmap img = ImageUtil_android.createNativeImage(
                        ImageUtil.resize(bv.BackGroundImage, Width, Height).Buf);

                    //角丸が指定されていない場合はそのまま書く
                    if (radius <= 0)
                    {
                        canvas.DrawBitmap(img, 0, 0, null);
                    }
                    //角丸が指定されていたら、アルファマスクをかけて書く
                    else
                    {
                        //アルファマスクを作る(サイズか角丸が変わった時だけ)
                        if (m_maskImg == null || m_maskSize != size || m_maskRadius != radius)
                        {
                            // The old mask is recycled before it is replaced so its native pixel
                            // memory is freed.
                            m_maskImg?.Recycle();
                            m_maskImg = makeMaskRectAngle(size, radius);
                            m_maskSize = size;
                            m_maskRadius = radius;
                        }
                        ////アルファマスクをかける
                        Bitmap maskedImage = makeMaskedImage(img, m_maskImg);
                        // The source bitmap is recycled once it has been masked; the masked copy's
                        // handle is released once it is drawn.
                        img.Recycle();

                        ////書く
                        canvas.DrawBitmap(maskedImage, 0, 0, null);
                        maskedImage.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// プロパティーが変化したらこのメソッドに来る
        /// </summary>
        /// <param name="sender">
        /// sender
        /// </param>
        /// <param name="e">
        /// PropertyChangedEventArgs
        /// </param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            ////内包物か背景色が変わったら再描画
            if (e.PropertyName.Equals(exBoxView.BackGroundImageProperty.PropertyName) || e.PropertyName.Equals(VisualElement.BackgroundColorProperty.PropertyName))
            {
                // Only these two properties cause a redraw here.
                this.Invalidate();
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            // The subscription is filtered to messages whose sender is this renderer's element,
            // and it is made each time the element changes.
            MessagingCenter.Subscribe<exBoxView>(this, "GetSource", async (sender) =>
            {
                await GetSource();
            }, (exBoxView)Element);

            base.OnElementChanged(e);
        }

        /// <summary>
        /// The capture runs on the thread pool through Task.Run.
        /// </summary>
        private async Task GetSource()
        {
            Action a = () =>
            {
                this.DrawingCacheEnabled = true;

                // Copies the drawing cache so the bitmap stays valid after the cache is disabled
                // on the next line.
                var bmp = Android.Graphics.Bitmap.CreateBitmap(this.DrawingCache);

                this.DrawingCacheEnabled = false;

                using (var ms = new MemoryStream())
                {
                    // PNG is lossless, so the quality value of 100 has no effect on the output.
                    bmp.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, ms);
                    var o = (exBoxView)Element;
                    // If the renderer has lost its element by this point, the bytes are dropped.
                    if (o == null) return;
                    o.OnLabelSources(ms.ToArray());
                }
            };
            await Task.Run(a);
        }
    }
}

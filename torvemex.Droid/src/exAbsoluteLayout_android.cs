/*
 * Renders exAbsoluteLayout on Android as an empty native view and captures it on request. When the
 * element sends the "GetSource" message, the renderer snapshots its ViewGroup through the drawing
 * cache on the main thread, encodes the snapshot as PNG and hands the bytes to the element's
 * OnLayoutSources. Any nonzero ImageRadius gives the view a rounded background.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using torvemex.libs.view;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(exAbsoluteLayout), typeof(torvemex.Droid.exAbsoluteLayout_android))]

namespace torvemex.Droid
{
    public class exAbsoluteLayout_android : ViewRenderer<exAbsoluteLayout, Android.Views.View>, IDisposable
    {
        //コンストラクタ
        public exAbsoluteLayout_android() : base()
        {
        }

        //デストラクタ
        ~exAbsoluteLayout_android()
        {
        }

        //デストラクタの呼び出し
        void IDisposable.Dispose()
        {
            // Removes the "GetSource" subscription so the layout no longer calls back into a
            // disposed renderer, then releases the renderer and its native view.
            MessagingCenter.Unsubscribe<exAbsoluteLayout>(this, "GetSource");
            base.Dispose();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<exAbsoluteLayout> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                Android.Views.View rootLayout = new Android.Views.View(Context);
                SetNativeControl(rootLayout);
            }

            // Passing this.Element as the source means only messages from this renderer's own
            // element trigger a capture.
            MessagingCenter.Subscribe<exAbsoluteLayout>(this, "GetSource", async (sender) => await GetSource(), this.Element);
        }

        /// <summary>Elementのプロパティが変更されたときに発生する描画</summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            exAbsoluteLayout view = this.Element;

            // Any nonzero ImageRadius produces corner radius 20; the value itself is not used.
            if (Control != null && view.ImageRadius != 0)
            {
                GradientDrawable borderDrawable = new GradientDrawable();
                borderDrawable.SetCornerRadius(20);

                ViewGroup.SetBackground(borderDrawable);
            }
        }

        //!  スクリーン全体の取得
        async Task GetSource()
        {
            // The drawing cache is a view's state, so it is built on the main thread.
            await Device.InvokeOnMainThreadAsync(() => getsource());
        }


        //非同期対応
        async void getsource(exAbsoluteLayout sender)
        {
            await GetSource();
        }


        /// <summary>
        /// The cached bitmap is copied before the cache is disabled and destroyed, because those
        /// steps invalidate the cache's own bitmap.
        /// </summary>
        void getsource()
        {
            ViewGroup viewGroup = this.ViewGroup;
            viewGroup.DrawingCacheEnabled = true;

            Android.Graphics.Bitmap bimg = viewGroup.DrawingCache;
            Android.Graphics.Bitmap copyBitmap = Android.Graphics.Bitmap.CreateBitmap(bimg);

            viewGroup.DrawingCacheEnabled = false;

            using (MemoryStream stream = new MemoryStream()) {
                // PNG is lossless, so the quality argument of 100 has no effect on the output.
                copyBitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);

                this.Element?.OnLayoutSources(stream.ToArray());

                // Both bitmaps are recycled only after their bytes are in the stream, freeing
                // native memory without waiting for garbage collection.
                bimg.Recycle(); bimg = null;
                copyBitmap.Recycle(); copyBitmap = null;

                viewGroup.DestroyDrawingCache();
            }
        }
    }
}

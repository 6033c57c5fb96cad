/*
 * An Android renderer that draws the byte arrays sent with "SetSource" into the image. While an
 * element is attached, it listens only to that element; when the element is replaced it drops the
 * old subscription and subscribes for the new one.
 */
using Android.Graphics;
using torvemex.Droid;
using torvemex.libs.view;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(exImageView), typeof(exImageViewRenderer_android))]

namespace torvemex.Droid
{
    /// <summary>
    /// Draws the image bytes that exImageView.SetSource sends ("SetSource") in the view.
    /// </summary>
    public class exImageViewRenderer_android : ImageRenderer
    {
        public exImageViewRenderer_android() : base()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                // Unsubscribing by this renderer and message name removes its earlier
                // subscription.
                MessagingCenter.Unsubscribe<exImageView, byte[]>(this, "SetSource");
            }
            if (e.NewElement != null)
            {
                // Passing the element as the source means that only its own SetSource messages
                // reach this renderer.
                MessagingCenter.Subscribe<exImageView, byte[]>(this, "SetSource", (sender, buf) =>
                {
                    // SetSource may be called off the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The bytes are decoded into a bitmap; if Control is null, nothing is
                        // drawn.
                        Control?.SetImageBitmap(BitmapFactory.DecodeByteArray(buf, 0, buf.Length));
                    });
                }, (exImageView)e.NewElement);
            }
        }
    }
}

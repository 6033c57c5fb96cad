/*
 * Renders exCameraView as a SurfaceView that previews the back camera and scans barcodes with the
 * Google Play services Vision API. The camera source is built once, when the element is first
 * attached, and is started, restarted and stopped as the surface is created, changed and
 * destroyed. Each barcode the detector starts tracking gets a BarcodeTracker from
 * MyTrackerFactory. Its OnNewItem passes the barcode to HandleScanResult, which forwards a
 * non-empty raw value to the element's OnCameraBarCode.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Hardware;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Gms.Vision.Texts;
using Android.Hardware.Camera2;
using Android.Runtime;
using Xamarin.Forms;
using Android.Media;
using torvemex.Droid;
using torvemex.libs.view;
using Android.Views;

[assembly: ExportRenderer(typeof(exCameraView), typeof(exCameraViewRenderer_android))]
namespace torvemex.Droid
{
    public class exCameraViewRenderer_android : ViewRenderer<exCameraView, Android.Views.SurfaceView>,
                                         Android.Views.ISurfaceHolderCallback,torvemex.libs.view.ICameraView
    {
        CameraSource _cameraSource;
        exCameraView camera;
        public void SetDelegate()
        { }
        protected override void OnElementChanged(ElementChangedEventArgs<exCameraView> e)
        {
            base.OnElementChanged(e);
            // Runs only for the first element, so the surface, detector and source are created
            // once per renderer.
            if (e.OldElement == null)
            {
                camera = e.NewElement;

                var surfaceView = new SurfaceView(Context);
                // The renderer is the surface callback, so the camera starts only once the surface
                // exists.
                surfaceView.Holder.AddCallback(this);
                SetNativeControl(surfaceView);
                var barcodeDetector = new BarcodeDetector.Builder(global::Android.App.Application.Context).Build();
                barcodeDetector.SetProcessor(
                    new MultiProcessor.Builder(new MyTrackerFactory(HandleScanResult))
                    .Build());
                _cameraSource = new CameraSource.Builder(global::Android.App.Application.Context, barcodeDetector)
                    .SetFacing(Android.Gms.Vision.CameraFacing.Back)
                    .SetAutoFocusEnabled(true)
                    .Build();
            }
        }
        private void preview_PictureRequired(object sender, EventArgs e)
        { }
        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height)
        {
            if (_cameraSource != null)
            {
                _cameraSource.Stop();
                // The source is stopped and started again on the same holder so that it runs on
                // the changed surface.
                _cameraSource.Start(holder);
            }
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            if (_cameraSource != null)
            {
                _cameraSource.Start(holder);
                _cameraSource.Start();
            }

        }

        /// <summary>
        /// The source is only stopped, so a surface recreated afterwards starts it again; it is
        /// released when the renderer is disposed.
        /// </summary>
        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            if (_cameraSource != null)
            {
                _cameraSource.Stop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Release frees the camera and the detector. The field is then nulled so that later
            // surface callbacks skip it.
            if (disposing && _cameraSource != null)
            {
                _cameraSource.Release();
                _cameraSource.Dispose();
                _cameraSource = null;
            }
            base.Dispose(disposing);
        }

        public void HandleScanResult(Barcode item)
        {
            string msg = string.Empty;
            if (item != null && !string.IsNullOrEmpty(item.RawValue))
            {
                var s = $"Found Barcode: {item.RawValue}";
                // Called directly from the tracker callback; missing or empty raw values are
                // dropped.
                camera.OnCameraBarCode(item.RawValue);
                
            }
            Device.BeginInvokeOnMainThread(() =>
            {
            });
        }

        public void StartCamera()
        {
            throw new NotSupportedException();
        }

        public void StopCamera()
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// MultiProcessor asks this factory for a tracker for each new barcode, and every tracker gets
    /// the same handler.
    /// </summary>
    public class MyTrackerFactory :
        Java.Lang.Object, MultiProcessor.IFactory
    {
        System.Action<Barcode> handleScanAction;
        public MyTrackerFactory(System.Action<Barcode> action)
        {
            this.handleScanAction = action;
        }
        public Tracker Create(Java.Lang.Object item)
        {
            return new BarcodeTracker(this.handleScanAction);
        }
    }
    public class BarcodeTracker : Tracker
    {
        System.Action<Barcode> handleScanAction;
        public BarcodeTracker(System.Action<Barcode> action)
        {
            this.handleScanAction = action;
        }
        /// <summary>
        /// OnNewItem fires once, when a barcode is first tracked, so a code held in view is
        /// reported once rather than on every frame.
        /// </summary>
        public override void OnNewItem(int id, Java.Lang.Object item)
        {
            Barcode result = (Barcode)item;
            handleScanAction(result);
        }
    }
}

/*
 * Binds the existing Java class com/torvemex/UsbDeviceData to C# in the same way as DeviceData,
 * with no members beyond the class lookup and the wrapping constructor.
 */
using System;
using Android.Runtime;

namespace Com.Torvemex
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.torvemex']/class[@name='UsbDeviceData']"
    [global::Android.Runtime.Register ("com/torvemex/UsbDeviceData", DoNotGenerateAcw=true)]
    public class UsbDeviceData : global::Java.Lang.Object {

        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/torvemex/UsbDeviceData", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (UsbDeviceData); }
        }

        /// <summary>
        /// The runtime calls this to wrap a Java reference it already holds; transfer says whether
        /// the wrapper takes over that JNI handle.
        /// </summary>
        protected UsbDeviceData (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
    }
}

/*
 * Binds the existing Java class com/torvemex/DeviceData to C#. It adds no members of its own, only
 * what Java.Lang.Object needs to wrap instances that the Java side hands over.
 */
using System;
using Android.Runtime;

namespace Com.Torvemex
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.torvemex']/class[@name='DeviceData']"
    [global::Android.Runtime.Register ("com/torvemex/DeviceData", DoNotGenerateAcw=true)]
    public class DeviceData : global::Java.Lang.Object {

        internal static IntPtr java_class_handle;
        /// <summary>
        /// FindClass looks the class up once and keeps the handle in java_class_handle for later
        /// calls.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/torvemex/DeviceData", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (DeviceData); }
        }

        protected DeviceData (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
    }
}

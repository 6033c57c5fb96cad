/*
 * Wraps the Java thread class com/torvemex/ClientThread for managed code. An instance is built
 * from a BluetoothDevice, a Handler and a boolean passed unchanged to the Java constructor.
 * IncomingHandler reads and writes the Java instance field of that name directly through JNI
 * rather than through a method. Cancel calls the Java cancel method, and the Get/n_ pair lets Java
 * reach a managed override of it.
 */
using System;
using Android.Bluetooth;
using Android.OS;
using Android.Runtime;

namespace Com.Torvemex
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.torvemex']/class[@name='ClientThread']"
	[global::Android.Runtime.Register ("com/torvemex/ClientThread", DoNotGenerateAcw=true)]
	public class ClientThread : global::Java.Lang.Thread {


		/// <summary>
		/// Field ID of the Java instance field incomingHandler, looked up once and shared by the
		/// getter and the setter.
		/// </summary>
		static IntPtr incomingHandler_jfieldId;

		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/torvemex/ClientThread", ref java_class_handle);
			}
		}
		
		static IntPtr id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_os_Handler_Z;
		static Delegate cb_cancel;
		static IntPtr id_cancel;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.torvemex']/class[@name='ClientThread']/field[@name='incomingHandler']"
		[Register ("incomingHandler")]
		public global::Android.OS.Handler IncomingHandler {
			get {
				// The getter and the setter each check the cache, so either may be the first to
				// fill it.
				if (incomingHandler_jfieldId == IntPtr.Zero)
					incomingHandler_jfieldId = JNIEnv.GetFieldID (class_ref, "incomingHandler", "Landroid/os/Handler;");
				// Returns a fresh wrapper around the Handler currently stored in the Java field;
				// TransferLocalRef hands the local reference to that wrapper.
				IntPtr __ret = JNIEnv.GetObjectField (Handle, incomingHandler_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Android.OS.Handler> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (incomingHandler_jfieldId == IntPtr.Zero)
					incomingHandler_jfieldId = JNIEnv.GetFieldID (class_ref, "incomingHandler", "Landroid/os/Handler;");
				// ToLocalJniHandle makes a local reference that only this setter owns. The finally
				// block deletes it even if SetField throws, and the Java field keeps its own
				// reference to the stored Handler.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, incomingHandler_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ClientThread); }
		}

		protected ClientThread (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.torvemex']/class[@name='ClientThread']/constructor[@name='ClientThread' and count(parameter)=3 and parameter[1][@type='android.bluetooth.BluetoothDevice'] and parameter[2][@type='android.os.Handler'] and parameter[3][@type='boolean']]"
		[Register (".ctor", "(Landroid/bluetooth/BluetoothDevice;Landroid/os/Handler;Z)V", "")]
		public unsafe ClientThread (global::Android.Bluetooth.BluetoothDevice p0, global::Android.OS.Handler p1, bool p2)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java thread object exists, so the constructor
			// stops rather than creating another.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Landroid/bluetooth/BluetoothDevice;Landroid/os/Handler;Z)V";
			// The three arguments must follow the signature order: device, Handler, then the
			// boolean as JNI Z.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			// A managed subclass gets a Java object of its own Java type; only an exact
			// ClientThread is built through the cached constructor ID on
			// com/torvemex/ClientThread.
			if (GetType () != typeof (ClientThread)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), __id, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id, __args);
				return;
			}

			// StartCreateInstance allocates the object and FinishCreateInstance then runs the
			// constructor, so the handle is set before Java constructor code runs.
			if (id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_os_Handler_Z == IntPtr.Zero)
				id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_os_Handler_Z = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/bluetooth/BluetoothDevice;Landroid/os/Handler;Z)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_os_Handler_Z, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_os_Handler_Z, __args);
		}

		static Delegate GetCancelHandler ()
		{
			if (cb_cancel == null)
				cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
			return cb_cancel;
		}

		static void n_Cancel (IntPtr jnienv, IntPtr native__this)
		{
			// Java-side entry for cancel; it looks up the managed peer without taking ownership
			// and runs its Cancel, which may be an override.
			global::Com.Torvemex.ClientThread __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.ClientThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Cancel ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='ClientThread']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "GetCancelHandler")]
		public virtual void Cancel ()
		{
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			// A subclass calls com/torvemex/ClientThread's cancel non-virtually, so an override
			// that calls base does not loop back into itself.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "cancel", "()V"));
		}
	}
}

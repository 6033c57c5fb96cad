/*
 * Exposes the Java class com/torvemex/BLEMgr to managed code through JNI. Each member looks up a
 * class, field or method ID on first use, caches it in a static field, and then calls into the
 * Java object held in Handle. An instance is built from a BluetoothLeScanner. Its members read the
 * connected GATT, the read and write characteristics and a DeviceData list, start or stop a scan,
 * connect to a device, or disconnect. Each of the eight virtual members has a static Get...Handler
 * that builds and caches a delegate around an n_ method, so a call made from Java can reach a
 * managed override in a subclass.
 */
using System;
using Android.Runtime;
using Android.Bluetooth;
using Android.OS;
using Android.Bluetooth.LE;
using Android.Content;
using System.Collections.Generic;
using Java.Util;

namespace Com.Torvemex
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']"
	[global::Android.Runtime.Register ("com/torvemex/BLEMgr", DoNotGenerateAcw=true)]
	public class BLEMgr : global::Java.Lang.Object {


		/// <summary>
		/// Cached JNI field ID of the static Java UUID field, filled on the first read of
		/// CharacteristicUpdateNotificationDescriptorUuid and reused after that.
		/// </summary>
		static IntPtr CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID_jfieldId;

		/// <summary>
		/// Global class reference that JNIEnv.FindClass fills on its first call, so later lookups
		/// of com/torvemex/BLEMgr reuse it instead of searching again.
		/// </summary>
		internal static IntPtr java_class_handle;

		/// <summary>
		/// Java class reference used for every field and method ID lookup in this class; the ID
		/// caches below are only valid against this class.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/torvemex/BLEMgr", ref java_class_handle);
			}
		}
		
		/// <summary>
		/// Static caches shared by all instances: the IntPtr fields hold JNI method IDs and the
		/// Delegate fields hold the callback delegates built by the Get...Handler methods, each
		/// created at most once unless two threads race to fill it.
		/// </summary>
		static IntPtr id_ctor_Landroid_bluetooth_le_BluetoothLeScanner_;
		static Delegate cb_getConnectedGatt;
		static IntPtr id_getConnectedGatt;
		static Delegate cb_getDeviceDataList;
		static IntPtr id_getDeviceDataList;
		static Delegate cb_getGattReadCharacteristic;
		static IntPtr id_getGattReadCharacteristic;
		static Delegate cb_getGattWriteCharacteristic;
		static IntPtr id_getGattWriteCharacteristic;
		static Delegate cb_Disconnect;
		static IntPtr id_Disconnect;
		static Delegate cb_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_;
		static IntPtr id_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_;
		static Delegate cb_scanLeDevice_Landroid_bluetooth_le_ScanCallback_;
		static IntPtr id_scanLeDevice_Landroid_bluetooth_le_ScanCallback_;
		static Delegate cb_stopScanLeDevice;
		static IntPtr id_stopScanLeDevice;


		[global::Android.Runtime.Register ("CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID")]
		protected static global::Java.Util.UUID CharacteristicUpdateNotificationDescriptorUuid {
			get {
				// The static field is read from Java again on every access, so the value is never
				// cached here; only the field ID is.
				if (CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID_jfieldId == IntPtr.Zero)
					CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID", "Ljava/util/UUID;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID_jfieldId);
				// TransferLocalRef gives the local reference returned by GetStaticObjectField to
				// the wrapper, which releases it, so the caller must not delete it again.
				return global::Java.Lang.Object.GetObject<global::Java.Util.UUID> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}
		/// <summary>
		/// ThresholdClass and ThresholdType let each member tell a plain BLEMgr from a managed
		/// subclass, and they name the Java class whose implementation a subclass call must reach.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BLEMgr); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java BLEMgr that already exists, with transfer saying
		/// whether this wrapper takes over the given reference.
		/// </summary>
		protected BLEMgr (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/constructor[@name='BLEMgr' and count(parameter)=1 and parameter[1][@type='android.bluetooth.le.BluetoothLeScanner']]"
		[Register (".ctor", "(Landroid/bluetooth/le/BluetoothLeScanner;)V", "")]
		public unsafe BLEMgr (global::Android.Bluetooth.LE.BluetoothLeScanner scanner)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means a Java object already stands behind this wrapper,
			// so creating a second one would orphan it.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Landroid/bluetooth/le/BluetoothLeScanner;)V";
			// The argument array lives on the stack only for the duration of this constructor; its
			// order must match the one parameter in the signature string.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (scanner);
			// A managed subclass needs a Java instance of its own Java type, so the instance
			// is created from GetType() and not from com/torvemex/BLEMgr.
			if (GetType () != typeof (BLEMgr)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), __id, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id, __args);
				return;
			}

			// For an exact BLEMgr the constructor is found by method ID on com/torvemex/BLEMgr.
			// StartCreateInstance allocates the object without running its constructor and
			// FinishCreateInstance runs it, so the handle is bound to this wrapper before any Java
			// constructor code executes.
			if (id_ctor_Landroid_bluetooth_le_BluetoothLeScanner_ == IntPtr.Zero)
				id_ctor_Landroid_bluetooth_le_BluetoothLeScanner_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/bluetooth/le/BluetoothLeScanner;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_bluetooth_le_BluetoothLeScanner_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_bluetooth_le_BluetoothLeScanner_, __args);
		}

		/// <summary>
		/// Named as the connector in the Register attribute of ConnectedGatt; the runtime calls it
		/// to get the delegate that routes Java's getConnectedGatt to n_GetConnectedGatt.
		/// </summary>
		static Delegate GetGetConnectedGattHandler ()
		{
			if (cb_getConnectedGatt == null)
				cb_getConnectedGatt = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetConnectedGatt);
			return cb_getConnectedGatt;
		}

		/// <summary>
		/// Entry point from Java. It finds the managed peer for native__this without taking
		/// ownership of that reference, reads ConnectedGatt, which may be a subclass override, and
		/// returns a new local reference to the result.
		/// </summary>
		static IntPtr n_GetConnectedGatt (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ConnectedGatt);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='getConnectedGatt' and count(parameter)=0]"
		public virtual global::Android.Bluetooth.BluetoothGatt ConnectedGatt {
			[Register ("getConnectedGatt", "()Landroid/bluetooth/BluetoothGatt;", "GetGetConnectedGattHandler")]
			get {
				if (id_getConnectedGatt == IntPtr.Zero)
					id_getConnectedGatt = JNIEnv.GetMethodID (class_ref, "getConnectedGatt", "()Landroid/bluetooth/BluetoothGatt;");

				// An exact BLEMgr uses an ordinary virtual call. A subclass instead calls
				// com/torvemex/BLEMgr's own getConnectedGatt non-virtually; a virtual call would
				// dispatch to the Java subclass, come back into the managed override, and loop if
				// that override calls base. The subclass path looks its method ID up on every call
				// rather than caching it.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGatt> (JNIEnv.CallObjectMethod  (Handle, id_getConnectedGatt), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGatt> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getConnectedGatt", "()Landroid/bluetooth/BluetoothGatt;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetDeviceDataListHandler ()
		{
			if (cb_getDeviceDataList == null)
				cb_getDeviceDataList = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDeviceDataList);
			return cb_getDeviceDataList;
		}

		/// <summary>
		/// Same routing as n_GetConnectedGatt. JavaList converts the managed
		/// IList&lt;DeviceData&gt; from the property into a Java list handle for the caller.
		/// </summary>
		static IntPtr n_GetDeviceDataList (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Com.Torvemex.DeviceData>.ToLocalJniHandle (__this.DeviceDataList);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='getDeviceDataList' and count(parameter)=0]"
		public virtual global::System.Collections.Generic.IList<global::Com.Torvemex.DeviceData> DeviceDataList {
			[Register ("getDeviceDataList", "()Ljava/util/ArrayList;", "GetGetDeviceDataListHandler")]
			get {
				if (id_getDeviceDataList == IntPtr.Zero)
					id_getDeviceDataList = JNIEnv.GetMethodID (class_ref, "getDeviceDataList", "()Ljava/util/ArrayList;");

				// The Java method returns java.util.ArrayList, which FromJniHandle wraps as an
				// IList<DeviceData>, taking ownership of the local reference. The virtual and
				// non-virtual branches follow the same rule as ConnectedGatt.
				if (GetType () == ThresholdType)
					return global::Android.Runtime.JavaList<global::Com.Torvemex.DeviceData>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_getDeviceDataList), JniHandleOwnership.TransferLocalRef);
				else
					return global::Android.Runtime.JavaList<global::Com.Torvemex.DeviceData>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDeviceDataList", "()Ljava/util/ArrayList;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetGattReadCharacteristicHandler ()
		{
			if (cb_getGattReadCharacteristic == null)
				cb_getGattReadCharacteristic = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetGattReadCharacteristic);
			return cb_getGattReadCharacteristic;
		}

		/// <summary>
		/// Java-side entry for getGattReadCharacteristic: resolves the managed peer and returns a
		/// fresh local reference to its GattReadCharacteristic, override included.
		/// </summary>
		static IntPtr n_GetGattReadCharacteristic (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GattReadCharacteristic);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='getGattReadCharacteristic' and count(parameter)=0]"
		public virtual global::Android.Bluetooth.BluetoothGattCharacteristic GattReadCharacteristic {
			[Register ("getGattReadCharacteristic", "()Landroid/bluetooth/BluetoothGattCharacteristic;", "GetGetGattReadCharacteristicHandler")]
			get {
				if (id_getGattReadCharacteristic == IntPtr.Zero)
					id_getGattReadCharacteristic = JNIEnv.GetMethodID (class_ref, "getGattReadCharacteristic", "()Landroid/bluetooth/BluetoothGattCharacteristic;");

				// Both branches wrap the returned BluetoothGattCharacteristic with
				// TransferLocalRef; a subclass reaches the Java base method through the
				// non-virtual call.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattCharacteristic> (JNIEnv.CallObjectMethod  (Handle, id_getGattReadCharacteristic), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattCharacteristic> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getGattReadCharacteristic", "()Landroid/bluetooth/BluetoothGattCharacteristic;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetGattWriteCharacteristicHandler ()
		{
			if (cb_getGattWriteCharacteristic == null)
				cb_getGattWriteCharacteristic = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetGattWriteCharacteristic);
			return cb_getGattWriteCharacteristic;
		}

		/// <summary>
		/// Java-side entry for getGattWriteCharacteristic, mirroring n_GetGattReadCharacteristic
		/// but reading GattWriteCharacteristic.
		/// </summary>
		static IntPtr n_GetGattWriteCharacteristic (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GattWriteCharacteristic);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='getGattWriteCharacteristic' and count(parameter)=0]"
		public virtual global::Android.Bluetooth.BluetoothGattCharacteristic GattWriteCharacteristic {
			[Register ("getGattWriteCharacteristic", "()Landroid/bluetooth/BluetoothGattCharacteristic;", "GetGetGattWriteCharacteristicHandler")]
			get {
				if (id_getGattWriteCharacteristic == IntPtr.Zero)
					id_getGattWriteCharacteristic = JNIEnv.GetMethodID (class_ref, "getGattWriteCharacteristic", "()Landroid/bluetooth/BluetoothGattCharacteristic;");

				// Same exact-type versus subclass choice as the other getters; a subclass resolves
				// the method ID on every call.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattCharacteristic> (JNIEnv.CallObjectMethod  (Handle, id_getGattWriteCharacteristic), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattCharacteristic> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getGattWriteCharacteristic", "()Landroid/bluetooth/BluetoothGattCharacteristic;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetDisconnectHandler ()
		{
			if (cb_Disconnect == null)
				cb_Disconnect = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Disconnect);
			return cb_Disconnect;
		}

		/// <summary>
		/// Lets a Java call to Disconnect run the managed Disconnect, including any override on the
		/// peer found for native__this.
		/// </summary>
		static void n_Disconnect (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Disconnect ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='Disconnect' and count(parameter)=0]"
		[Register ("Disconnect", "()V", "GetDisconnectHandler")]
		public virtual void Disconnect ()
		{
			// The method ID is looked up under the Java name Disconnect with a capital D and
			// signature ()V, so it must match the Java declaration exactly.
			if (id_Disconnect == IntPtr.Zero)
				id_Disconnect = JNIEnv.GetMethodID (class_ref, "Disconnect", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_Disconnect);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "Disconnect", "()V"));
		}

		static Delegate GetConnectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_Handler ()
		{
			if (cb_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_ == null)
				cb_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_ConnectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_);
			return cb_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_;
		}

		static bool n_ConnectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_device)
		{
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The context and device handles are wrapped with DoNotTransfer because those local
			// references belong to the JNI caller, not to the wrappers.
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			global::Android.Bluetooth.BluetoothDevice device = global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothDevice> (native_device, JniHandleOwnership.DoNotTransfer);
			// The bool returned by the managed method goes back to Java as the jboolean result of
			// connectToDevice.
			return __this.ConnectToDevice (context, device);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='connectToDevice' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.bluetooth.BluetoothDevice']]"
		[Register ("connectToDevice", "(Landroid/content/Context;Landroid/bluetooth/BluetoothDevice;)Z", "GetConnectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_Handler")]
		public virtual unsafe bool ConnectToDevice (global::Android.Content.Context context, global::Android.Bluetooth.BluetoothDevice device)
		{
			if (id_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_ == IntPtr.Zero)
				id_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_ = JNIEnv.GetMethodID (class_ref, "connectToDevice", "(Landroid/content/Context;Landroid/bluetooth/BluetoothDevice;)Z");
			// Arguments are packed in signature order, Context first and BluetoothDevice second;
			// swapping them would pass mismatched objects to Java.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (context);
			__args [1] = new JValue (device);
			// Returns whatever boolean the Java connectToDevice produces; for a subclass, the
			// non-virtual call runs com/torvemex/BLEMgr's version.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_connectToDevice_Landroid_content_Context_Landroid_bluetooth_BluetoothDevice_, __args);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "connectToDevice", "(Landroid/content/Context;Landroid/bluetooth/BluetoothDevice;)Z"), __args);
		}

		static Delegate GetScanLeDevice_Landroid_bluetooth_le_ScanCallback_Handler ()
		{
			if (cb_scanLeDevice_Landroid_bluetooth_le_ScanCallback_ == null)
				cb_scanLeDevice_Landroid_bluetooth_le_ScanCallback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ScanLeDevice_Landroid_bluetooth_le_ScanCallback_);
			return cb_scanLeDevice_Landroid_bluetooth_le_ScanCallback_;
		}

		static void n_ScanLeDevice_Landroid_bluetooth_le_ScanCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_callback)
		{
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The ScanCallback handle is wrapped without taking ownership and handed to the
			// managed ScanLeDevice, which may be overridden.
			global::Android.Bluetooth.LE.ScanCallback callback = global::Java.Lang.Object.GetObject<global::Android.Bluetooth.LE.ScanCallback> (native_callback, JniHandleOwnership.DoNotTransfer);
			__this.ScanLeDevice (callback);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='scanLeDevice' and count(parameter)=1 and parameter[1][@type='android.bluetooth.le.ScanCallback']]"
		[Register ("scanLeDevice", "(Landroid/bluetooth/le/ScanCallback;)V", "GetScanLeDevice_Landroid_bluetooth_le_ScanCallback_Handler")]
		public virtual unsafe void ScanLeDevice (global::Android.Bluetooth.LE.ScanCallback callback)
		{
			if (id_scanLeDevice_Landroid_bluetooth_le_ScanCallback_ == IntPtr.Zero)
				id_scanLeDevice_Landroid_bluetooth_le_ScanCallback_ = JNIEnv.GetMethodID (class_ref, "scanLeDevice", "(Landroid/bluetooth/le/ScanCallback;)V");
			// The one-element stack array carries the ScanCallback to Java.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (callback);
			// An exact BLEMgr dispatches normally; a subclass calls the Java base scanLeDevice
			// directly to avoid re-entering its own override.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_scanLeDevice_Landroid_bluetooth_le_ScanCallback_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "scanLeDevice", "(Landroid/bluetooth/le/ScanCallback;)V"), __args);
		}

		static Delegate GetStopScanLeDeviceHandler ()
		{
			if (cb_stopScanLeDevice == null)
				cb_stopScanLeDevice = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StopScanLeDevice);
			return cb_stopScanLeDevice;
		}

		static void n_StopScanLeDevice (IntPtr jnienv, IntPtr native__this)
		{
			// Java-side entry for stopScanLeDevice; it resolves the managed peer and calls
			// StopScanLeDevice on it.
			global::Com.Torvemex.BLEMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.BLEMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.StopScanLeDevice ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='BLEMgr']/method[@name='stopScanLeDevice' and count(parameter)=0]"
		[Register ("stopScanLeDevice", "()V", "GetStopScanLeDeviceHandler")]
		public virtual void StopScanLeDevice ()
		{
			// Takes no arguments, so the call needs no JValue array; only the cached method ID and
			// the exact-type check are used.
			if (id_stopScanLeDevice == IntPtr.Zero)
				id_stopScanLeDevice = JNIEnv.GetMethodID (class_ref, "stopScanLeDevice", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stopScanLeDevice);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stopScanLeDevice", "()V"));
		}
	}
}

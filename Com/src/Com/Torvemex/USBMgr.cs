/*
 * Exposes a Java USB helper object to C# by forwarding each public member across JNI to the Java
 * class com/torvemex/USBMgr and wrapping the Java references it gets back as managed objects.
 * Instance members look up a JNI field or method id on first use, cache it in a static, and then
 * read, write or call through this object's Handle. Static helpers call straight on the class
 * reference and need no instance. Each overridable method also has a cached delegate and a
 * native-facing callback, so Java code that calls the method on a C# subclass lands in the managed
 * override. The wrapper adds no call order of its own for selecting, connecting, sending, reading
 * or closing; any sequencing those steps need lives in the Java class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace Com.Torvemex {
    /// <summary>
    /// DoNotGenerateAcw keeps the build from emitting a Java class for this type, because
    /// com/torvemex/USBMgr comes from the Java library itself. The registered name must match that
    /// class exactly or FindClass fails at run time.
    /// </summary>
    [Register ("com/torvemex/USBMgr", DoNotGenerateAcw = true)]
    public class USBMgr : Java.Lang.Object
    {

        // Metadata.xml XPath field reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/field[@name='mConn']"
        [Register("mConn")]
        public Android.Hardware.Usb.UsbDeviceConnection MConn {
            // The field id is looked up once and kept in a static, so later reads and writes skip
            // the lookup by name. The type signature string must match the Java field's declared
            // type exactly, or GetFieldID fails.
            get {
                if (mConn_jfieldId == IntPtr.Zero)
                    mConn_jfieldId = JNIEnv.GetFieldID (class_ref, "mConn", "Landroid/hardware/usb/UsbDeviceConnection;");
                // GetObjectField returns a fresh JNI local reference. Passing TransferLocalRef
                // lets the managed wrapper take that reference over and release it, so repeated
                // reads do not pile up local references.
                IntPtr __ret = JNIEnv.GetObjectField (Handle, mConn_jfieldId);
                return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbDeviceConnection> (__ret, JniHandleOwnership.TransferLocalRef);
            }
            // The setter shares the getter's cached field id, so whichever of the two runs first
            // does the lookup.
            set {
                if (mConn_jfieldId == IntPtr.Zero)
                    mConn_jfieldId = JNIEnv.GetFieldID (class_ref, "mConn", "Landroid/hardware/usb/UsbDeviceConnection;");
                // ToLocalJniHandle yields a local reference to the value's Java peer. The finally
                // block deletes it after SetField, even if the write throws. The Java field keeps
                // its own reference to the object, so deleting ours does not clear the field.
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetField (Handle, mConn_jfieldId, native_value);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
        /// <summary>
        /// Shared by every instance of the class; it stays IntPtr.Zero until MConn is first read or
        /// written.
        /// </summary>
        static IntPtr mConn_jfieldId;

        // Metadata.xml XPath field reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/field[@name='mEpIN']"
        [Register("mEpIN")]
        public Android.Hardware.Usb.UsbEndpoint MEpIN {
            // Same lazy lookup as MConn, against the field mEpIN whose declared type is
            // android.hardware.usb.UsbEndpoint.
            get {
                if (mEpIN_jfieldId == IntPtr.Zero)
                    mEpIN_jfieldId = JNIEnv.GetFieldID (class_ref, "mEpIN", "Landroid/hardware/usb/UsbEndpoint;");
                // The raw field is read directly, bypassing any Java getter, so the result is
                // whatever the field holds at this moment.
                IntPtr __ret = JNIEnv.GetObjectField (Handle, mEpIN_jfieldId);
                return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbEndpoint> (__ret, JniHandleOwnership.TransferLocalRef);
            }
            set {
                if (mEpIN_jfieldId == IntPtr.Zero)
                    mEpIN_jfieldId = JNIEnv.GetFieldID (class_ref, "mEpIN", "Landroid/hardware/usb/UsbEndpoint;");
                // The temporary local reference is released in the finally block below, as in the
                // MConn setter.
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetField (Handle, mEpIN_jfieldId, native_value);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
        static IntPtr mEpIN_jfieldId;

        // Metadata.xml XPath field reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/field[@name='mEpOUT']"
        [Register("mEpOUT")]
        public Android.Hardware.Usb.UsbEndpoint MEpOUT {
            // Mirrors MEpIN on the field mEpOUT. It has its own cached id because each Java field
            // has its own id.
            get {
                if (mEpOUT_jfieldId == IntPtr.Zero)
                    mEpOUT_jfieldId = JNIEnv.GetFieldID (class_ref, "mEpOUT", "Landroid/hardware/usb/UsbEndpoint;");
                IntPtr __ret = JNIEnv.GetObjectField (Handle, mEpOUT_jfieldId);
                return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbEndpoint> (__ret, JniHandleOwnership.TransferLocalRef);
            }
            set {
                if (mEpOUT_jfieldId == IntPtr.Zero)
                    mEpOUT_jfieldId = JNIEnv.GetFieldID (class_ref, "mEpOUT", "Landroid/hardware/usb/UsbEndpoint;");
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetField (Handle, mEpOUT_jfieldId, native_value);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
        static IntPtr mEpOUT_jfieldId;

        /// <summary>
        /// The runtime uses this constructor to wrap a Java instance that already exists, as the
        /// callbacks below do through GetObject&lt;USBMgr&gt;. The transfer argument says whether
        /// the new wrapper takes ownership of javaReference.
        /// </summary>
        protected USBMgr (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Cached id of the Java (Context) constructor. Only the exact-type path below uses it.
        /// </summary>
        static IntPtr id_ctor_Landroid_content_Context_;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/constructor[@name='USBMgr' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
        [Register (".ctor", "(Landroid/content/Context;)V", "")]
        public unsafe USBMgr (Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // The base call leaves the object with no Java peer. If a Handle is already set at
            // this point, a Java object was attached while this managed object was being built, so
            // the constructor stops instead of creating a second one.
            if (Handle != IntPtr.Zero)
                return;

            // The argument block lives on the stack, which is enough because each JNI call below
            // finishes before the method returns. The context is passed as its Java peer.
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (context);
            // When a C# subclass is being constructed, the Java object must be an instance of that
            // subclass's own Java class, not of com/torvemex/USBMgr, so that Java-side virtual
            // calls reach the overrides. StartCreateInstance is given the managed type to find
            // that class, and it uses the same (Context) signature.
            if (GetType () != typeof (USBMgr)) {
                SetHandle (
                        JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                // Creation is split into two steps so that Handle is set before the Java
                // constructor body runs. A callback into an override during construction can then
                // find this managed object.
                JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", __args);
                return;
            }

            // Exact-type path: the constructor id is looked up once on class_ref and reused by
            // every later new USBMgr(context).
            if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
                id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
            SetHandle (
                    JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, __args),
                    JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, __args);
        }

        /// <summary>
        /// Holds one delegate instance that is reused for every registration. It stays null until
        /// the runtime first asks for the handler.
        /// </summary>
        static Delegate cb_GetConnection;
#pragma warning disable 0169
        /// <summary>
        /// The Register attribute on Connection names this method. The runtime calls it by that
        /// name when it binds the Java method GetConnection of a C# subclass to native code.
        /// </summary>
        static Delegate GetGetConnectionHandler ()
        {
            if (cb_GetConnection == null)
                cb_GetConnection = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetConnection);
            return cb_GetConnection;
        }

        /// <summary>
        /// Entry point when Java calls GetConnection on a subclass instance. native__this is
        /// borrowed from the Java caller, hence DoNotTransfer. The managed result goes back as a
        /// new local reference for the Java side.
        /// </summary>
        static IntPtr n_GetConnection (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.Connection);
        }
#pragma warning restore 0169

        static IntPtr id_GetConnection;
        public virtual Android.Hardware.Usb.UsbDeviceConnection Connection {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='GetConnection' and count(parameter)=0]"
            [Register ("GetConnection", "()Landroid/hardware/usb/UsbDeviceConnection;", "GetGetConnectionHandler")]
            get {
                // The id is resolved against com/torvemex/USBMgr itself, so it names the base Java
                // implementation.
                if (id_GetConnection == IntPtr.Zero)
                    id_GetConnection = JNIEnv.GetMethodID (class_ref, "GetConnection", "()Landroid/hardware/usb/UsbDeviceConnection;");
                // An exact USBMgr uses a normal virtual call. A subclass gets a nonvirtual call to
                // the Java USBMgr method. Without this split, a C# override that calls
                // base.Connection would dispatch back into Java, which would route to the override
                // again and recurse without end. The else branch looks the id up again on every
                // call instead of using the cache.
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbDeviceConnection> (JNIEnv.CallObjectMethod  (Handle, id_GetConnection), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbDeviceConnection> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "GetConnection", "()Landroid/hardware/usb/UsbDeviceConnection;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate cb_getDeviceDataList;
#pragma warning disable 0169
        /// <summary>
        /// Same handler pattern as for Connection, here bound to the Java method getDeviceDataList.
        /// </summary>
        static Delegate GetGetDeviceDataListHandler ()
        {
            if (cb_getDeviceDataList == null)
                cb_getDeviceDataList = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDeviceDataList);
            return cb_getDeviceDataList;
        }

        /// <summary>
        /// JavaList.ToLocalJniHandle turns the managed IList returned by the override into a Java
        /// list handle that the Java caller can use.
        /// </summary>
        static IntPtr n_GetDeviceDataList (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return global::Android.Runtime.JavaList<global::Com.Torvemex.UsbDeviceData>.ToLocalJniHandle (__this.DeviceDataList);
        }
#pragma warning restore 0169

        static IntPtr id_getDeviceDataList;
        /// <summary>
        /// The Java method's signature returns java.util.ArrayList. FromJniHandle surfaces it as
        /// IList&lt;UsbDeviceData&gt; and takes ownership of the returned local reference.
        /// </summary>
        public virtual global::System.Collections.Generic.IList<global::Com.Torvemex.UsbDeviceData> DeviceDataList {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='getDeviceDataList' and count(parameter)=0]"
            [Register ("getDeviceDataList", "()Ljava/util/ArrayList;", "GetGetDeviceDataListHandler")]
            get {
                if (id_getDeviceDataList == IntPtr.Zero)
                    id_getDeviceDataList = JNIEnv.GetMethodID (class_ref, "getDeviceDataList", "()Ljava/util/ArrayList;");
                if (GetType () == ThresholdType)
                    return global::Android.Runtime.JavaList<global::Com.Torvemex.UsbDeviceData>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_getDeviceDataList), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Android.Runtime.JavaList<global::Com.Torvemex.UsbDeviceData>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDeviceDataList", "()Ljava/util/ArrayList;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate cb_GetEIn;
#pragma warning disable 0169
        static Delegate GetGetEInHandler ()
        {
            if (cb_GetEIn == null)
                cb_GetEIn = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEIn);
            return cb_GetEIn;
        }

        /// <summary>
        /// Callback for Java calls to GetEIn on a subclass. The endpoint from the override is
        /// handed back as a local reference.
        /// </summary>
        static IntPtr n_GetEIn (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.EIn);
        }
#pragma warning restore 0169

        static IntPtr id_GetEIn;
        /// <summary>
        /// Reads through the Java method GetEIn rather than the mEpIN field, so any logic in that
        /// method applies. MEpIN bypasses it.
        /// </summary>
        public virtual Android.Hardware.Usb.UsbEndpoint EIn {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='GetEIn' and count(parameter)=0]"
            [Register ("GetEIn", "()Landroid/hardware/usb/UsbEndpoint;", "GetGetEInHandler")]
            get {
                if (id_GetEIn == IntPtr.Zero)
                    id_GetEIn = JNIEnv.GetMethodID (class_ref, "GetEIn", "()Landroid/hardware/usb/UsbEndpoint;");
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbEndpoint> (JNIEnv.CallObjectMethod  (Handle, id_GetEIn), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbEndpoint> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "GetEIn", "()Landroid/hardware/usb/UsbEndpoint;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate cb_GetEOut;
#pragma warning disable 0169
        static Delegate GetGetEOutHandler ()
        {
            if (cb_GetEOut == null)
                cb_GetEOut = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEOut);
            return cb_GetEOut;
        }

        static IntPtr n_GetEOut (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.EOut);
        }
#pragma warning restore 0169

        static IntPtr id_GetEOut;
        /// <summary>
        /// Counterpart of EIn for the Java method GetEOut, in the same relation to the MEpOUT
        /// field.
        /// </summary>
        public virtual Android.Hardware.Usb.UsbEndpoint EOut {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='GetEOut' and count(parameter)=0]"
            [Register ("GetEOut", "()Landroid/hardware/usb/UsbEndpoint;", "GetGetEOutHandler")]
            get {
                if (id_GetEOut == IntPtr.Zero)
                    id_GetEOut = JNIEnv.GetMethodID (class_ref, "GetEOut", "()Landroid/hardware/usb/UsbEndpoint;");
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbEndpoint> (JNIEnv.CallObjectMethod  (Handle, id_GetEOut), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbEndpoint> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "GetEOut", "()Landroid/hardware/usb/UsbEndpoint;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate cb_hasPermission;
#pragma warning disable 0169
        static Delegate GetHasPermissionHandler ()
        {
            if (cb_hasPermission == null)
                cb_hasPermission = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_HasPermission);
            return cb_hasPermission;
        }

        /// <summary>
        /// A boolean crosses JNI as a plain value, so neither direction needs any reference
        /// cleanup.
        /// </summary>
        static bool n_HasPermission (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.HasPermission;
        }
#pragma warning restore 0169

        static IntPtr id_hasPermission;
        /// <summary>
        /// ()Z is the JNI signature of a boolean method with no arguments, which is why
        /// CallBooleanMethod and CallNonvirtualBooleanMethod are used here.
        /// </summary>
        public virtual bool HasPermission {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='hasPermission' and count(parameter)=0]"
            [Register ("hasPermission", "()Z", "GetHasPermissionHandler")]
            get {
                if (id_hasPermission == IntPtr.Zero)
                    id_hasPermission = JNIEnv.GetMethodID (class_ref, "hasPermission", "()Z");
                if (GetType () == ThresholdType)
                    return JNIEnv.CallBooleanMethod  (Handle, id_hasPermission);
                else
                    return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "hasPermission", "()Z"));
            }
        }

        static Delegate cb__connectDevice_I;
#pragma warning disable 0169
        static Delegate Get_connectDevice_IHandler ()
        {
            if (cb__connectDevice_I == null)
                cb__connectDevice_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n__connectDevice_I);
            return cb__connectDevice_I;
        }

        /// <summary>
        /// The index is forwarded unchanged. Any range checking is left to the method that finally
        /// runs.
        /// </summary>
        static void n__connectDevice_I (IntPtr jnienv, IntPtr native__this, int index)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this._connectDevice (index);
        }
#pragma warning restore 0169

        static IntPtr id__connectDevice_I;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='_connectDevice' and count(parameter)=1 and parameter[1][@type='int']]"
        [Register ("_connectDevice", "(I)V", "Get_connectDevice_IHandler")]
        public virtual unsafe void _connectDevice (int index)
        {
            if (id__connectDevice_I == IntPtr.Zero)
                id__connectDevice_I = JNIEnv.GetMethodID (class_ref, "_connectDevice", "(I)V");
            JValue* __args = stackalloc JValue [1];
            // An int goes into the JValue by value, so no local reference needs deleting
            // afterward, unlike the string arguments further down.
            __args [0] = new JValue (index);
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod  (Handle, id__connectDevice_I, __args);
            else
                JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "_connectDevice", "(I)V"), __args);
        }

        static Delegate cb_closeConnection;
#pragma warning disable 0169
        static Delegate GetCloseConnectionHandler ()
        {
            if (cb_closeConnection == null)
                cb_closeConnection = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CloseConnection);
            return cb_closeConnection;
        }

        /// <summary>
        /// Callback for Java calls to closeConnection on a subclass. It takes no argument and
        /// returns nothing, so it only resolves the peer and forwards.
        /// </summary>
        static void n_CloseConnection (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.CloseConnection ();
        }
#pragma warning restore 0169

        static IntPtr id_closeConnection;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='closeConnection' and count(parameter)=0]"
        [Register ("closeConnection", "()V", "GetCloseConnectionHandler")]
        public virtual void CloseConnection ()
        {
            // The id is cached on first use. Dispatch then follows the same exact-type versus
            // subclass split as the other instance methods.
            if (id_closeConnection == IntPtr.Zero)
                id_closeConnection = JNIEnv.GetMethodID (class_ref, "closeConnection", "()V");
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod  (Handle, id_closeConnection);
            else
                JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "closeConnection", "()V"));
        }

        static Delegate cb_connectDevice_I;
#pragma warning disable 0169
        static Delegate GetConnectDevice_IHandler ()
        {
            if (cb_connectDevice_I == null)
                cb_connectDevice_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_ConnectDevice_I);
            return cb_connectDevice_I;
        }

        static IntPtr n_ConnectDevice_I (IntPtr jnienv, IntPtr native__this, int index)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The connection returned by the managed override is converted to a local reference
            // for the Java caller.
            return JNIEnv.ToLocalJniHandle (__this.ConnectDevice (index));
        }
#pragma warning restore 0169

        static IntPtr id_connectDevice_I;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='connectDevice' and count(parameter)=1 and parameter[1][@type='int']]"
        [Register ("connectDevice", "(I)Landroid/hardware/usb/UsbDeviceConnection;", "GetConnectDevice_IHandler")]
        public virtual unsafe Android.Hardware.Usb.UsbDeviceConnection ConnectDevice (int index)
        {
            if (id_connectDevice_I == IntPtr.Zero)
                id_connectDevice_I = JNIEnv.GetMethodID (class_ref, "connectDevice", "(I)Landroid/hardware/usb/UsbDeviceConnection;");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (index);
            // The UsbDeviceConnection from Java is wrapped with TransferLocalRef, so the wrapper
            // owns and later releases the returned reference.
            if (GetType () == ThresholdType)
                return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbDeviceConnection> (JNIEnv.CallObjectMethod  (Handle, id_connectDevice_I, __args), JniHandleOwnership.TransferLocalRef);
            else
                return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbDeviceConnection> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "connectDevice", "(I)Landroid/hardware/usb/UsbDeviceConnection;"), __args), JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Static method: there is no delegate or callback because a static Java method cannot be
        /// overridden by a subclass, hence the empty connector string in its Register attribute.
        /// </summary>
        static IntPtr id_createFileOnExternalStorage_Ljava_lang_String_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='createFileOnExternalStorage' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("createFileOnExternalStorage", "(Ljava/lang/String;)Ljava/io/File;", "")]
        public static unsafe global::Java.IO.File CreateFileOnExternalStorage (string fileName)
        {
            if (id_createFileOnExternalStorage_Ljava_lang_String_ == IntPtr.Zero)
                id_createFileOnExternalStorage_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "createFileOnExternalStorage", "(Ljava/lang/String;)Ljava/io/File;");
            // NewString makes a Java string local reference from fileName. The finally block
            // deletes it whether the call returns or throws.
            IntPtr native_fileName = JNIEnv.NewString (fileName);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_fileName);
                // CallStaticObjectMethod targets class_ref rather than Handle, so this works
                // without any USBMgr instance.
                return global::Java.Lang.Object.GetObject<Java.IO.File> (JNIEnv.CallStaticObjectMethod  (class_ref, id_createFileOnExternalStorage_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_fileName);
            }
        }

        static Delegate cb_createFileOnFirstUSBMassStorage_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetCreateFileOnFirstUSBMassStorage_Ljava_lang_String_Handler ()
        {
            if (cb_createFileOnFirstUSBMassStorage_Ljava_lang_String_ == null)
                cb_createFileOnFirstUSBMassStorage_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateFileOnFirstUSBMassStorage_Ljava_lang_String_);
            return cb_createFileOnFirstUSBMassStorage_Ljava_lang_String_;
        }

        static IntPtr n_CreateFileOnFirstUSBMassStorage_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fileName)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // GetString reads the Java string without taking ownership, because the argument
            // reference belongs to the Java caller.
            string fileName = JNIEnv.GetString (native_fileName, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.CreateFileOnFirstUSBMassStorage (fileName));
        }
#pragma warning restore 0169

        static IntPtr id_createFileOnFirstUSBMassStorage_Ljava_lang_String_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='createFileOnFirstUSBMassStorage' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("createFileOnFirstUSBMassStorage", "(Ljava/lang/String;)Ljava/io/File;", "GetCreateFileOnFirstUSBMassStorage_Ljava_lang_String_Handler")]
        public virtual unsafe global::Java.IO.File CreateFileOnFirstUSBMassStorage (string fileName)
        {
            if (id_createFileOnFirstUSBMassStorage_Ljava_lang_String_ == IntPtr.Zero)
                id_createFileOnFirstUSBMassStorage_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "createFileOnFirstUSBMassStorage", "(Ljava/lang/String;)Ljava/io/File;");
            // Same string handling as CreateFileOnExternalStorage, but this is an instance call
            // that is dispatched virtually or nonvirtually like the others.
            IntPtr native_fileName = JNIEnv.NewString (fileName);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_fileName);
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Java.IO.File> (JNIEnv.CallObjectMethod  (Handle, id_createFileOnFirstUSBMassStorage_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Java.IO.File> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "createFileOnFirstUSBMassStorage", "(Ljava/lang/String;)Ljava/io/File;"), __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_fileName);
            }
        }

        /// <summary>
        /// Static helper that takes the device as a JNI argument through its Java peer, and returns
        /// a Java boolean as a plain bool.
        /// </summary>
        static IntPtr id_isUsbMassStorage_Landroid_hardware_usb_UsbDevice_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='isUsbMassStorage' and count(parameter)=1 and parameter[1][@type='android.hardware.usb.UsbDevice']]"
        [Register ("isUsbMassStorage", "(Landroid/hardware/usb/UsbDevice;)Z", "")]
        public static unsafe bool IsUsbMassStorage (Android.Hardware.Usb.UsbDevice device)
        {
            if (id_isUsbMassStorage_Landroid_hardware_usb_UsbDevice_ == IntPtr.Zero)
                id_isUsbMassStorage_Landroid_hardware_usb_UsbDevice_ = JNIEnv.GetStaticMethodID (class_ref, "isUsbMassStorage", "(Landroid/hardware/usb/UsbDevice;)Z");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (device);
            return JNIEnv.CallStaticBooleanMethod  (class_ref, id_isUsbMassStorage_Landroid_hardware_usb_UsbDevice_, __args);
        }

        static IntPtr id_isUsbMassStorageEndpoint_Landroid_hardware_usb_UsbEndpoint_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='isUsbMassStorageEndpoint' and count(parameter)=1 and parameter[1][@type='android.hardware.usb.UsbEndpoint']]"
        [Register ("isUsbMassStorageEndpoint", "(Landroid/hardware/usb/UsbEndpoint;)Z", "")]
        public static unsafe bool IsUsbMassStorageEndpoint (Android.Hardware.Usb.UsbEndpoint endpoint)
        {
            // Same static pattern as IsUsbMassStorage, but for an endpoint; its id is cached
            // separately under its own signature.
            if (id_isUsbMassStorageEndpoint_Landroid_hardware_usb_UsbEndpoint_ == IntPtr.Zero)
                id_isUsbMassStorageEndpoint_Landroid_hardware_usb_UsbEndpoint_ = JNIEnv.GetStaticMethodID (class_ref, "isUsbMassStorageEndpoint", "(Landroid/hardware/usb/UsbEndpoint;)Z");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (endpoint);
            return JNIEnv.CallStaticBooleanMethod  (class_ref, id_isUsbMassStorageEndpoint_Landroid_hardware_usb_UsbEndpoint_, __args);
        }

        static Delegate cb_readBuf;
#pragma warning disable 0169
        static Delegate GetReadBufHandler ()
        {
            if (cb_readBuf == null)
                cb_readBuf = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ReadBuf);
            return cb_readBuf;
        }

        static IntPtr n_ReadBuf (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // NewArray builds a Java byte array from the managed override's result so the Java
            // caller receives a real byte[].
            return JNIEnv.NewArray (__this.ReadBuf ());
        }
#pragma warning restore 0169

        static IntPtr id_readBuf;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='readBuf' and count(parameter)=0]"
        [Register ("readBuf", "()[B", "GetReadBufHandler")]
        public virtual byte[] ReadBuf ()
        {
            if (id_readBuf == IntPtr.Zero)
                id_readBuf = JNIEnv.GetMethodID (class_ref, "readBuf", "()[B");
            // GetArray with typeof(byte) turns the returned Java byte[] handle into a managed
            // byte[], and TransferLocalRef lets it release the local reference afterward.
            if (GetType () == ThresholdType)
                return (byte[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_readBuf), JniHandleOwnership.TransferLocalRef, typeof (byte));
            else
                return (byte[]) JNIEnv.GetArray (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "readBuf", "()[B")), JniHandleOwnership.TransferLocalRef, typeof (byte));
        }

        static Delegate cb_requestPermission;
#pragma warning disable 0169
        static Delegate GetRequestPermissionHandler ()
        {
            if (cb_requestPermission == null)
                cb_requestPermission = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_RequestPermission);
            return cb_requestPermission;
        }

        static void n_RequestPermission (IntPtr jnienv, IntPtr native__this)
        {
            // Callback for Java calls to requestPermission on a subclass. It has no arguments and
            // no result.
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.RequestPermission ();
        }
#pragma warning restore 0169

        static IntPtr id_requestPermission;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='requestPermission' and count(parameter)=0]"
        [Register ("requestPermission", "()V", "GetRequestPermissionHandler")]
        public virtual void RequestPermission ()
        {
            // The method takes no arguments and returns nothing, so no JValue block is built.
            if (id_requestPermission == IntPtr.Zero)
                id_requestPermission = JNIEnv.GetMethodID (class_ref, "requestPermission", "()V");
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod  (Handle, id_requestPermission);
            else
                JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "requestPermission", "()V"));
        }

        static Delegate cb_selectDevice_I;
#pragma warning disable 0169
        static Delegate GetSelectDevice_IHandler ()
        {
            if (cb_selectDevice_I == null)
                cb_selectDevice_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_SelectDevice_I);
            return cb_selectDevice_I;
        }

        static IntPtr n_SelectDevice_I (IntPtr jnienv, IntPtr native__this, int vendorId)
        {
            // The int argument reaches the managed override unchanged under the name vendorId.
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.SelectDevice (vendorId));
        }
#pragma warning restore 0169

        static IntPtr id_selectDevice_I;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='selectDevice' and count(parameter)=1 and parameter[1][@type='int']]"
        [Register ("selectDevice", "(I)Landroid/hardware/usb/UsbDevice;", "GetSelectDevice_IHandler")]
        public virtual unsafe Android.Hardware.Usb.UsbDevice SelectDevice (int vendorId)
        {
            if (id_selectDevice_I == IntPtr.Zero)
                id_selectDevice_I = JNIEnv.GetMethodID (class_ref, "selectDevice", "(I)Landroid/hardware/usb/UsbDevice;");
            // The vendorId is passed as a primitive JValue. The UsbDevice the Java method returns
            // is wrapped with ownership of its local reference.
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (vendorId);
            if (GetType () == ThresholdType)
                return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbDevice> (JNIEnv.CallObjectMethod  (Handle, id_selectDevice_I, __args), JniHandleOwnership.TransferLocalRef);
            else
                return global::Java.Lang.Object.GetObject<Android.Hardware.Usb.UsbDevice> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "selectDevice", "(I)Landroid/hardware/usb/UsbDevice;"), __args), JniHandleOwnership.TransferLocalRef);
        }

        static Delegate cb_sendCmd_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetSendCmd_Ljava_lang_String_Handler ()
        {
            if (cb_sendCmd_Ljava_lang_String_ == null)
                cb_sendCmd_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int>) n_SendCmd_Ljava_lang_String_);
            return cb_sendCmd_Ljava_lang_String_;
        }

        static int n_SendCmd_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_cmd)
        {
            global::Com.Torvemex.USBMgr __this = global::Java.Lang.Object.GetObject<global::Com.Torvemex.USBMgr> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The command string is borrowed from the Java caller, so DoNotTransfer keeps it from
            // being deleted here.
            string cmd = JNIEnv.GetString (native_cmd, JniHandleOwnership.DoNotTransfer);
            return __this.SendCmd (cmd);
        }
#pragma warning restore 0169

        static IntPtr id_sendCmd_Ljava_lang_String_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.torvemex']/class[@name='USBMgr']/method[@name='sendCmd' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("sendCmd", "(Ljava/lang/String;)I", "GetSendCmd_Ljava_lang_String_Handler")]
        public virtual unsafe int SendCmd (string cmd)
        {
            if (id_sendCmd_Ljava_lang_String_ == IntPtr.Zero)
                id_sendCmd_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "sendCmd", "(Ljava/lang/String;)I");
            // The Java string built from cmd is a local reference that is freed in the finally
            // block, even when the call throws.
            IntPtr native_cmd = JNIEnv.NewString (cmd);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_cmd);
                // The int result comes back as a plain value, with no wrapping or ownership
                // transfer.
                if (GetType () == ThresholdType)
                    return JNIEnv.CallIntMethod  (Handle, id_sendCmd_Ljava_lang_String_, __args);
                else
                    return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "sendCmd", "(Ljava/lang/String;)I"), __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_cmd);
            }
        }

        internal static IntPtr class_ref {
            get {
                // FindClass keeps the resolved class in java_class_handle through the ref
                // argument, so only the first access searches by name. Every id lookup, static
                // call and exact-type construction in this class depends on it.
                return JNIEnv.FindClass ("com/torvemex/USBMgr", ref java_class_handle);
            }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType tell the dispatch checks above which Java class and
        /// managed type are this binding's own. A subclass inherits these values, so its GetType
        /// differs from ThresholdType and the nonvirtual path is taken.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (USBMgr); }
        }

        /// <summary>
        /// Holds the class reference once FindClass has resolved it. It stays IntPtr.Zero until
        /// class_ref is first read.
        /// </summary>
        internal static IntPtr java_class_handle;
    }
}

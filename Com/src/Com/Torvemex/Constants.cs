/*
 * Mirrors the Java class com/torvemex/Constants, which holds a chunk size, two header byte values,
 * a name and a UUID string. Its only behaviour is the no-argument constructor that creates the
 * Java object.
 */
using System;
using Android.Runtime;

namespace Com.Torvemex
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.torvemex']/class[@name='Constants']"
	[global::Android.Runtime.Register ("com/torvemex/Constants", DoNotGenerateAcw=true)]
	public class Constants : global::Java.Lang.Object {
		/// <summary>
		/// As C# const values, these are copied into calling code at build time and are not read
		/// from the Java class at run time. The Register attribute only names the matching Java
		/// field, so a change on the Java side does not reach them.
		/// </summary>
		[Android.Runtime.Register ("CHUNK_SIZE")]
		protected const int ChunkSize = 4192;

		[Android.Runtime.Register ("HEADER_LSB")]
		protected const int HeaderLsb = 0x55;

		[Android.Runtime.Register ("HEADER_MSB")]
		protected const int HeaderMsb = 0x10;

		[Android.Runtime.Register ("NAME")]
		protected const string Name = "ANDROID-BTXFR";

		[Android.Runtime.Register ("UUID_STRING")]
		protected const string UuidString = "00001101-0000-1000-8000-00805F9B34AC";


		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/torvemex/Constants", ref java_class_handle);
			}
		}
		
		static IntPtr id_ctor;

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Constants); }
		}

		protected Constants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.torvemex']/class[@name='Constants']/constructor[@name='Constants' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public Constants ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The no-argument constructor follows the same allocate-then-construct path as the
			// other wrappers, with a managed subclass created from its own Java type.
			const string __id = "()V";
				
			if (GetType () != typeof (Constants)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), __id),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id);
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}
	}
}

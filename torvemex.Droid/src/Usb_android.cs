/*
 * Talks to a USB device for shared code and listens for its attach and detach broadcasts.
 * initialize is called with the activity; it asks for storage and USB permissions and creates the
 * single static USBMgr. SendCmd and ReadBuf use that manager to connect to the device with vendor
 * id 1155, transfer bytes and close again. Because the fields are static, the instance created for
 * broadcasts and the one created by the dependency service share the same manager. GetDeviceList
 * separately lists the roots of mounted storage volumes.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.OS;
using Android.OS.Storage;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Widget;
using torvemex.Droid;
using Com.Torvemex;
using Java.IO;
using Java.Lang;
using Java.Util;
using Environment = Android.OS.Environment;
using File = Java.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(Usb_android))]
namespace torvemex.Droid
{
    /// <summary>
    /// Registered for device attach and detach, media mount and the custom permission action; only
    /// attach and detach are acted on in OnReceive.
    /// </summary>
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "android.hardware.usb.action.USB_DEVICE_ATTACHED", "android.hardware.usb.action.USB_DEVICE_DETACHED", "android.intent.action.MEDIA_MOUNTED", "com.android.example.USB_PERMISSION" })]
    public class Usb_android : BroadcastReceiver, IUsb, ActivityCompat.IOnRequestPermissionsResultCallback
    {

        // Created once by initialize; SendCmd, ReadBuf and the detach handler all assume it is
        // already set.
        private static USBMgr m_usbMgr;
        private static IList<UsbDeviceData> usbDeviceDataList;
        private static int PERMISSION_REQUEST_USB = 2;
        // Serves both as the permission name checked and requested in initialize and as the action
        // of the permission broadcast in OnReceive.
        private static string ACTION_USB_PERMISSION = "com.android.example.USB_PERMISSION";
        static Activity act = null;
        public void init()
        {
        }

        public static void initialize(Activity activity,Context context)
        {
            // Only the first activity is kept, but later calls still request permissions with the
            // activity they pass.
            if (act == null) { act = activity; }
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                if (ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(activity, new[] { Android.Manifest.Permission.WriteExternalStorage }, 0);
                }
            }
            // When the permission is missing, a dialog explains why. The request with code
            // PERMISSION_REQUEST_USB is made only once that dialog is dismissed.
            if (ContextCompat.CheckSelfPermission(context, ACTION_USB_PERMISSION) != Android.Content.PM.Permission.Granted)
            {
                var builder = new AlertDialog.Builder(context);
                builder.SetTitle("This app needs usb access");
                builder.SetMessage("Please grant usb access so this app can detect beacons.");
                builder.SetPositiveButton("OK", (sender, e) => { });
                builder.SetOnDismissListener(new OnDismissListener(() =>
                {
                    ActivityCompat.RequestPermissions(activity, new[] { ACTION_USB_PERMISSION }, PERMISSION_REQUEST_USB);
                }));
                builder.Show();
            }
            // The device list is copied from the manager on every call, not only when the manager
            // is created.
            if (m_usbMgr == null) { m_usbMgr = new USBMgr(Application.Context); }
            if (m_usbMgr != null)
            {
                usbDeviceDataList = m_usbMgr.DeviceDataList;
            }
        }

        public List<string> GetDeviceList()
        {
            StorageManager sm = (StorageManager)Application.Context.GetSystemService(Context.StorageService);
            // getVolumeList, getPathFile and isEmulated are called through Java reflection on the
            // storage manager and on each volume.
            var vols = (Java.Lang.Object[])sm.Class.GetDeclaredMethod("getVolumeList").Invoke(sm, new Java.Lang.Object[] { });
            List<string> rootPaths = new List<string>();
            foreach (var volume in vols)
            {
                File path = (File)volume.Class.GetDeclaredMethod("getPathFile").Invoke(volume);
                // Emulated volumes and volumes reporting zero total space are skipped; every other
                // volume's path is returned.
                if ((bool)volume.Class.GetDeclaredMethod("isEmulated").Invoke(volume)) continue;
                if (path.TotalSpace == 0) continue;
                rootPaths.Add(path.Path);
            }
            return rootPaths;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // Any exception is swallowed, for example one from a detach that arrives before
            // initialize has created the manager.
            try
            {
                // An attach opens the device and a detach closes the connection; media mounted and
                // permission results change nothing.
                if (intent.Action.Equals("android.hardware.usb.action.USB_DEVICE_ATTACHED"))
                {
                    UsbDevice device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);

                    // The pending intent broadcasts the permission action; this receiver is
                    // registered for that action but ignores it.
                    PendingIntent pd = PendingIntent.GetBroadcast(context, 0, new Intent(ACTION_USB_PERMISSION), 0);
                    UsbManager manager = (UsbManager)context.GetSystemService(Context.UsbService);
                    // Only devices with vendor id 1155 are handled. The connection is opened once,
                    // a toast is shown if opening fails, and the connection is closed right away.
                    if (device.VendorId == 1155)
                    {
                        Toast.MakeText(Application.Context, "Torvemex発見", ToastLength.Long).Show();
                        manager.RequestPermission(device, pd);
                        bool res = manager.HasPermission(device);
                        var mConn = manager.OpenDevice(device);
                        if (mConn == null)
                        {
                            Toast.MakeText(context, "torvemex接続", ToastLength.Long).Show();
                        }
                        mConn?.Close();
                    }
                }
                else if (intent.Action.Equals("android.hardware.usb.action.USB_DEVICE_DETACHED"))
                {
                    m_usbMgr.CloseConnection();
                    Toast.MakeText(context, "USBが解除されました", ToastLength.Long).Show();
                }
            }
            catch (System.Exception)
            {
            }
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The limitation dialog is shown for the USB request code whatever grantResults
            // contains.
            if (requestCode == PERMISSION_REQUEST_USB)
            {
                var builder = new AlertDialog.Builder(Application.Context);
                builder.SetTitle("Functionality limited");
                builder.SetMessage("Since usb access has not been granted, this app will not be able to discover beacons when in the background.");
                builder.SetPositiveButton("ok", (sender, e) => { });
                builder.Show();
            }
        }
        // Each call selects the device, connects, sends and closes. True means only that the
        // transfer call did not throw, because the count BulkTransfer returns is not checked.
        public bool SendCmd(string cmd)
        {
            int deviceVendorId = 1155;
            m_usbMgr.SelectDevice(deviceVendorId);
            m_usbMgr.ConnectDevice(0);
            if (m_usbMgr.MConn != null)
            {
                try
                {
                    // ASCII encoding turns any non-ASCII character into '?'; the 100 is the
                    // transfer timeout in milliseconds.
                    byte[] query = System.Text.Encoding.GetEncoding("ASCII").GetBytes(cmd);
                    m_usbMgr.MConn.BulkTransfer(m_usbMgr.EOut, query, query.Length, 100);
                    m_usbMgr.CloseConnection();

                    return true;
                }
                catch (System.Exception ex)
                {
                    return false;
                }

            }
            else
            {
                Toast.MakeText(Application.Context, "Cmd 失敗 null", ToastLength.Short).Show();
                return false;
            }
        }

        // Reconnects for every 1024-byte read with a 100 ms timeout, and stops on -1 or once more
        // than 1024 bytes are held. The size check comes before appending, so up to 2048 bytes can
        // be returned: reads of 1024 and 1024 give 2048, and then the loop stops.
        public byte[] ReadBuf()
        {
            List<byte> received = new List<byte>();
            while (true)
            {
                int deviceVendorId = 1155;
                m_usbMgr.SelectDevice(deviceVendorId);
                m_usbMgr.ConnectDevice(0);
                // No device or no connection: what was read so far is returned.
                if (m_usbMgr.MConn == null) break;
                byte[] recv = new byte[1024];
                int res = m_usbMgr.MConn.BulkTransfer(m_usbMgr.EIn, recv, recv.Length, 100);
                if (res == -1 || received.Count > 1024) break;
                received.AddRange(recv.Take(res));
                m_usbMgr.CloseConnection();
            }
            return received.ToArray();
        }

        void doRequest()
        {

        }

        // IsConnect, Open and Close throw NotSupportedException, so callers must not use them on
        // Android.
        public bool IsConnect()
        {
            throw new System.NotSupportedException();
        }

        public void Open()
        {
            throw new System.NotSupportedException();
        }

        public void Close()
        {
            throw new System.NotSupportedException();
        }
        // Adapts a .NET Action to the Java dismiss-listener interface; deriving from
        // Java.Lang.Object lets Android call it.
        class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private readonly System.Action action;

            public OnDismissListener(System.Action action)
            {
                this.action = action;
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                action();
            }
        }
    }
}

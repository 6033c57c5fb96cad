/*
 * Bridges the shared IBluetooth interface to Android Bluetooth, registered as a Xamarin.Forms
 * dependency and as a broadcast receiver. For BLE, initBLE prepares the scanner, scanStartBLE
 * fills static dictionaries of peripherals and RSSI keyed by address, and nearDevice or connectBLE
 * pick a device. BGattCallback then fills each PeripheralParams with its GATT and characteristics,
 * which writeValueBLE and readValueBLE use. For classic Bluetooth, initClassic must run first;
 * discovery results arrive through OnReceive, and connectClassic opens one static RFCOMM socket
 * that the read and write methods share. The state is static, so the system-created receiver
 * instance and the dependency instance see the same dictionaries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Runtime;
using Android.Content;
using Java.Util;
using Android.App;
using Android.OS;
using Com.Torvemex;
using Android.Views;

using static torvemex.Droid.Bluetooth_android;
using static Android.Bluetooth.BluetoothAdapter;

[assembly: Xamarin.Forms.Dependency(typeof(torvemex.Droid.Bluetooth_android))]
namespace torvemex.Droid
{
    /// <summary>
    /// The manifest filter lists several adapter actions, but OnReceive acts only on ActionFound.
    /// </summary>
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new string[] { BluetoothDevice.ActionFound, BluetoothAdapter.ActionDiscoveryFinished, BluetoothAdapter.ActionStateChanged,
                                        BluetoothAdapter.ActionScanModeChanged, BluetoothAdapter.ActionDiscoveryStarted, BluetoothAdapter.ActionLocalNameChanged,
                                        BluetoothAdapter.ActionDiscoveryStarted, BluetoothAdapter.ActionRequestDiscoverable, BluetoothAdapter.ActionConnectionStateChanged})]
    public class Bluetooth_android : BroadcastReceiver, IBluetooth, BluetoothAdapter.ILeScanCallback
    {
        // Set by initClassic. The classic power, scan and stop methods use it without a null
        // check, so initClassic must have run first.
        private static BluetoothAdapter m_btClassic = null;
        // The only classic connection. Every classic read, write and status call goes through it,
        // and it is null when no connection is open.
        private static BluetoothSocket m_btSocket = null;
        private static BluetoothDevice m_btDevice = null;
        private BLEMgr m_bleMgr = null;

        // Devices reported by ActionFound broadcasts, keyed by address. A device found again
        // replaces its entry, and initClassic empties the dictionary.
        private static Dictionary<string, BluetoothDevice> m_btClassicDevices = new Dictionary<string, BluetoothDevice>();
        public static UUID CLASSIC_SPP_UUID = UUID.FromString(Bluetooth.STR_CLASSIC_SPP_UUID);

        // Scanned BLE peripherals keyed by address. The field is static so that BGattCallback can
        // reach it without a reference to this class.
        private static Dictionary<string, PeripheralParams> m_bleDevices = new Dictionary<string, PeripheralParams>();

        public static Dictionary<string, UUID> m_suid = new Dictionary<string, UUID>();
        // Keys are the running count as a string, so the first UUID added gets "0" and the second
        // "1".
        public static Dictionary<string, UUID> m_cuid = new Dictionary<string, UUID>();

        // Per-peripheral state. device comes from the scan and peripheral from the GATT callbacks.
        // characteristics (write) and characteristicsRead are filled during service discovery.
        public class PeripheralParams
        {
            public BluetoothDevice device = null;
            public BluetoothGatt peripheral = null;
            public BluetoothGattCharacteristic characteristics = null;
            public BluetoothGattCharacteristic characteristicsRead = null;
            public List<byte[]> reciveBuffer = new List<byte[]>();
        }

        private BluetoothManager m_bluetoothManager = null;
        private BluetoothAdapter m_bluetoothAdapter = null;
        private Android.Bluetooth.LE.BluetoothLeScanner m_bluetoothLeScanner = null;
        // The single service UUID compared against discovered services in OnServicesDiscovered.
        private static UUID m_suuid = null;
        // Used only on KitKat. This class is the registered ILeScanCallback and forwards each
        // result to this object.
        private static BleScanCallBackLe m_leScanCallBack = null;
        private static BleScanCallBack m_scanCallBack = null;

        // Last RSSI seen per address. The scan callbacks write it together with m_bleDevices, so
        // both maps share the same keys.
        private static Dictionary<string, int> m_bleRssi = new Dictionary<string, int>();

        // Replaces both dictionaries. scanStartBLE binds its callbacks to whichever dictionaries
        // exist at that moment, so call this before scanning, not during a scan.
        public void initBLE()
        {
            m_bleDevices = new Dictionary<string, PeripheralParams>();
            m_bleRssi = new Dictionary<string, int>();

            m_bluetoothManager = (Android.Bluetooth.BluetoothManager)Application.Context.GetSystemService("bluetooth");
            // Only exactly KitKat takes the legacy adapter path. Every other version uses
            // BluetoothLeScanner.
            if (Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.Kitkat) {
                m_bluetoothAdapter = m_bluetoothManager.Adapter;
            }
            else {
                m_bluetoothLeScanner = Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BluetoothLeScanner;
            }

            AddServiceUUID("46DEB6D4-99F7-449A-BAFB-07ED5CCD6BBD");

            AddCharacteristicsUUID("9342F756-C6A8-44AB-8F7E-2CB11074A1AF");
            AddCharacteristicsUUID("58AAB250-C7A6-47B2-89BC-F660DCC6A95E");
        }

        private void AddServiceUUID(string uuid)
        {
            // Overwrites the one service UUID rather than adding to m_suid.
            m_suuid = UUID.FromString(uuid);
        }

        // A null uuid clears all entries; otherwise the entry with that key is removed. This acts
        // on m_suid only.
        private void DelService(string uuid = null)
        {
            if (uuid == null) {
                m_suid.Clear();
                return;
            }

            m_suid.Remove(uuid);
        }

        private void AddCharacteristicsUUID(string uuid)
        {
            // Dictionary.Add throws on an existing key. For example, after "0" is removed from
            // {"0","1"}, the count is 1, so the next add tries key "1" again.
            m_cuid.Add(m_cuid.Count+"", UUID.FromString(uuid));
        }

        private void DelCharacteristics(string uuid = null)
        {
            if (uuid == null) {
                m_cuid.Clear();
                return;
            }

            m_cuid.Remove(uuid);
        }


        // Each call builds a fresh callback that shares the current dictionaries by reference.
        // Only the KitKat path swallows exceptions.
        public void scanStartBLE()
        {
            if (Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.Kitkat)
            {
                try
                {
                    // Must be assigned before StartLeScan, because OnLeScan forwards results to
                    // this object.
                    m_leScanCallBack = new BleScanCallBackLe(m_bleDevices, m_bleRssi);
                    m_bluetoothAdapter.StartLeScan(this);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Kept in a field because StopScan identifies the scan by the same callback
                // object.
                m_scanCallBack = new BleScanCallBack(m_bleDevices, m_bleRssi);
                m_bluetoothLeScanner.StartScan(m_scanCallBack);
            }
        }

        public void scanStopBLE()
        {
            if (Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.Kitkat)
            {
                // Unregisters this, the same object passed to StartLeScan.
                m_bluetoothAdapter.StopLeScan(this);
            }
            else
            {
                m_bluetoothLeScanner.StopScan(m_scanCallBack);
            }
        }


        // Picks a named device whose RSSI lies strictly between -80 and -20 and has the highest
        // value (the nearest) among them. With -45 and -70 in range, -45 is chosen. If none
        // qualifies, the fields of retval stay unset.
        public BtDeviceParam nearDevice(string deviceNama)
        {
            // Copies the keys so the loop does not enumerate the live dictionary while scan
            // callbacks keep adding entries.
            List<string> list = new List<string>(m_bleDevices.Keys);

            BtDeviceParam retval = new BtDeviceParam();

            int bestRssi = 0;

            for (int i=0; i<list.Count; i++) {
                string name = m_bleDevices[list[i]].device.Name;
                string address = m_bleDevices[list[i]].device.Address;

                // Peripherals that advertise no name have a null Name and are skipped.
                if (name == null) continue;
                if (!name.Contains("Torvemex") && !name.Contains("BT121")) continue;

                // Safe lookup because both scan callbacks write this map for every address they
                // add to m_bleDevices.
                int rssi = m_bleRssi[list[i]];
                if (rssi < -20 && rssi > -80)
                {
                    // bestRssi of 0 means no candidate yet. This works because an accepted rssi is
                    // always below -20, so it is never 0.
                    if (bestRssi < rssi || bestRssi==0)
                    {
                        retval.DeviceAdress = address;
                        retval.DeviceName = name;
                        retval.DeviceRssi = rssi+"";
                        bestRssi = rssi;
                    }
                }
            }

            return retval;
        }

        // Looks the address up among bonded devices, then scanned ones. The method returns true as
        // soon as the connect request is made, not when the link is up. IsConnectedBLE turns true
        // only after BGattCallback has discovered both characteristics.
        public bool connectBLE(BtDeviceParam device)
        {
            BluetoothDevice btDevice = findDeviceByAddress(device.DeviceAdress);

            if (btDevice != null) {
                // The callback keeps no state of its own and writes its results into the static
                // m_bleDevices.
                var callback = new BGattCallback();
                btDevice.ConnectGatt(
                    Application.Context,
                    false,
                    callback);

                return true;
            }

            return false;
        }

        // Disconnect is asynchronous, and OnConnectionStateChange later closes the GATT. Each
        // device has its own try, so one failure does not stop the rest.
        public void disconnectBLE()
        {
            List<string> list = new List<string>(m_bleDevices.Keys);

            for (int i = 0; i < list.Count; i++)
            {
                PeripheralParams peripheral = m_bleDevices[list[i]];
                if (peripheral!=null && IsConnectedBLE(peripheral)) {
                    try { peripheral.peripheral.Disconnect(); } catch (Exception) { }
                }
            }
        }

        public bool IsConnectedBLE(BtDeviceParam device)
        {
            try
            {
                // An address that was never scanned throws KeyNotFoundException, which is caught
                // and yields false.
                PeripheralParams peripheral = m_bleDevices[device.DeviceAdress];
                return IsConnectedBLE(peripheral);
            }
            catch (Exception) { }

            return false;
        }

        // "Connected" here means both characteristics were found during discovery. The link state
        // itself is not checked.
        private bool IsConnectedBLE(PeripheralParams peripheral)
        {
            if (peripheral == null) return false;

            if (peripheral.characteristics == null) return false;

            if (peripheral.characteristicsRead == null) return false;

            return true;
        }

        // Sends the same data to every scanned peripheral. writeValueBLE skips entries that have
        // no GATT connection or no write characteristic yet.
        public void writeValueBLE(byte[] data)
        {
            // Copies the keys so the live dictionary can change while writing.
            List<string> list = new List<string>(m_bleDevices.Keys);

            for (int i = 0; i < list.Count; i++)
            {
                PeripheralParams peripheral = m_bleDevices[list[i]];
                writeValueBLE(peripheral.peripheral, peripheral.characteristics, data);
            }
        }

        public void writeValueBLE(BluetoothGatt peripheral, BluetoothGattCharacteristic characteristic, byte[] data)
        {
            // Entries without a GATT or write characteristic are skipped without error.
            if (peripheral != null && characteristic != null)
            {
                characteristic.SetValue(data);
                // The write is queued. Its completion is reported in OnCharacteristicWrite.
                peripheral.WriteCharacteristic(characteristic);
            }
        }

        private enum Endian
        {
            Little,
            Big
        }
        // Reverses only when the host byte order differs from the one requested. On a
        // little-endian host, Endian.Big gives true ^ false, so the bytes are reversed;
        // Endian.Little gives true ^ true, so the array is returned as is.
        private byte[] Reverse(byte[] bytes, Endian endian)
        {
            if (BitConverter.IsLittleEndian ^ (endian == Endian.Little))
            {
                return bytes.Reverse().ToArray();
            }
            else
            {
                return bytes;
            }
        }

        // Only issues read requests; the method returns null in every case. Read values arrive
        // asynchronously in OnCharacteristicRead.
        public byte[] readValueBLE()
        {
            List<string> list = new List<string>(m_bleDevices.Keys);

            for (int i = 0; i < list.Count; i++)
            {
                PeripheralParams peripheral = m_bleDevices[list[i]];

                if (peripheral.characteristics != null)
                {
                    // Each step has its own try, so a failing read does not prevent the next one.
                    try { peripheral.peripheral.ReadCharacteristic(peripheral.characteristics); } catch (Exception) { }
                    try { peripheral.characteristics.GetValue(); } catch (Exception) { }
                    try { peripheral.peripheral.ReadCharacteristic(peripheral.characteristicsRead); } catch (Exception) { }
                }
            }

            return null;
        }

        public void onReadClassic(byte[] buffer, int size)
        {
        }
        public bool haveReadDataClassic()
        {
            return false;
        }

        // Returns false when the device has no Bluetooth adapter, since DefaultAdapter is then
        // null. The discovered-device list is reset either way.
        public bool initClassic(string strUUID)
        {
            m_btClassic = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            m_btClassicDevices = new Dictionary<string, BluetoothDevice>();

            if (m_btClassic == null) return false;

            return true;
        }

        public bool isPowerOnClassic()
        {
            if (m_btClassic.IsEnabled) {
                return true;
            }

            return false;
        }

        public int scanStartClassic()
        {
            // Discovery runs asynchronously and returns 0 regardless of outcome. Each device found
            // arrives as an ActionFound broadcast in OnReceive.
            m_btClassic.StartDiscovery();

            return 0;
        }

        public void scanStopClassic()
        {
            m_btClassic.CancelDiscovery();
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (BluetoothDevice.ActionFound.Equals(intent.Action)) {
                // The found device travels in the intent extra and is stored under its address,
                // overwriting an earlier entry.
                BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);

                m_btClassicDevices[device.Address] = device;
            }

            if (ActionDiscoveryStarted.Equals(intent.Action)) {
            }

            if (ActionDiscoveryFinished.Equals(intent.Action)) {
            }
        }

        private BluetoothDevice findDeviceByAddress(string strDeviceAddr)
        {
            return findDeviceByAddress(strDeviceAddr, Android.Bluetooth.BluetoothAdapter.DefaultAdapter);
        }

        // Searches bonded devices first, then scanned BLE peripherals. Matching uses a
        // case-sensitive substring, so "AA:BB" matches "AA:BB:CC:DD:EE:FF".
        private BluetoothDevice findDeviceByAddress(string strDeviceAddr, Android.Bluetooth.BluetoothAdapter adapter)
        {
            foreach (BluetoothDevice d in adapter.BondedDevices)
            {
                if (d.Address.Contains(strDeviceAddr))
                {
                    // Discovery is cancelled before returning a bonded match, because a running
                    // discovery slows the connection that follows.
                    adapter.CancelDiscovery();
                    return d;
                }
            }

            List<string> list = new List<string>(m_bleDevices.Keys);

            for (int i = 0; i < list.Count; i++)
            {
                PeripheralParams peripheral = m_bleDevices[list[i]];
                string name = peripheral.device.Name;
                string address = peripheral.device.Address;

                if (address != null && address.Contains(strDeviceAddr))
                {
                    return m_bleDevices[list[i]].device;
                }
            }

            return null;
        }

        // Returns the first bonded device whose name contains the text, and cancels discovery.
        private BluetoothDevice findDeviceByName(string strDeviceName)
        {
            foreach (BluetoothDevice d in Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BondedDevices)
            {
                if (d.Name.Contains(strDeviceName))
                {
                    Android.Bluetooth.BluetoothAdapter.DefaultAdapter.CancelDiscovery();
                    return d;
                }
            }

            return null;
        }

        // Lists the names of all bonded devices containing the text. An empty string matches every
        // device.
        public List<string> findDevicesName(string strDeviceName)
        {
            List<string> retList = new List<string>();
            foreach (BluetoothDevice d in Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BondedDevices)
            {
                if (d.Name.Contains(strDeviceName))
                {
                    retList.Add(d.Name);
                }
            }
            return retList;
        }

        // Tries three lookups in order: findDeviceByAddress, then scanned BLE peripherals, then
        // classic discovery results. The last two compare addresses exactly and
        // case-insensitively. The first match connects immediately.
        public bool connectClassic(BtDeviceParam deviceParam, string strUUID)
        {
            BluetoothDevice device = findDeviceByAddress(deviceParam.DeviceAdress);
            if (device==null) {
                //Bonding済みの中に存在しない可能性が高いので、発見済みでサーチ

                List<string> list = new List<string>(m_bleDevices.Keys);

                for (int i = 0; i < list.Count; i++)
                {
                    PeripheralParams peripheral = m_bleDevices[list[i]];
                    string name = peripheral.device.Name;
                    string address = peripheral.device.Address.ToUpper();

                    string s = deviceParam.DeviceAdress.ToUpper();

                    // The third argument makes the comparison ignore case, and the upper-casing
                    // above gives the same effect.
                    if (String.Compare(address, s, true)==0)
                    {
                        device = m_bleDevices[list[i]].device;
                        return connectClasic(device, strUUID);
                    }
                }
            }
            
            if (device == null)
            {
                //Bonding済みの中に存在しない可能性が高いので、発見済みでサーチ

                List<string> list = new List<string>(m_btClassicDevices.Keys);

                for (int i = 0; i < list.Count; i++)
                {
                    string name = m_btClassicDevices[list[i]].Name;
                    string address = m_btClassicDevices[list[i]].Address.ToUpper();

                    string s = deviceParam.DeviceAdress.ToUpper();

                    if (String.Compare(address, s, true) == 0)
                    {
                        device = m_btClassicDevices[list[i]];
                        return connectClasic(device, strUUID);
                    }
                }
            }

            // Reached with a bonded match or with null. With null, connectClasic only reports
            // whether an earlier socket is still connected.
            return connectClasic(device, strUUID);
        }

        // Creates an RFCOMM socket for the service UUID and connects synchronously. On any
        // exception the socket is closed and cleared, and the result is read back from the socket
        // state.
        public bool connectClasic(BluetoothDevice device, string strUUID)
        {
            if (device != null) {
                //ソケットを作成し、接続を開始までをこのメソッド内で行う

                try {
                    m_btSocket = device.CreateRfcommSocketToServiceRecord(UUID.FromString(strUUID));

                    m_btDevice = m_btSocket.RemoteDevice;
                    // Connect blocks until the link is up or fails, and throws on failure.
                    m_btSocket.Connect();
                } catch (Exception) {
                    if (m_btSocket != null) {
                        m_btSocket.Close();
                        m_btSocket = null;
                    }
                }
            }

            return isConnetedClassic();
        }

        // Closes both streams, then the socket, and only while it is connected. A null socket
        // throws, which is caught. The return is the state afterwards, so false means
        // disconnected.
        public bool disconnectClassic()
        {
            try {
                if (m_btSocket.IsConnected) {
                    m_btSocket.InputStream.Close();
                    m_btSocket.InputStream.Dispose();

                    m_btSocket.OutputStream.Close();
                    m_btSocket.OutputStream.Dispose();

                    m_btSocket.Close();

                    m_btSocket.Dispose();

                    m_btSocket = null;
                }
            }
            catch(Exception) { }

            return isConnetedClassic();
        }

        public bool isConnetedClassic(BtDeviceParam deviceParam=null)
        {
            bool retval = false;

            if (deviceParam != null) {
                // With a deviceParam, the remote address must also equal DeviceAdress exactly,
                // including case.
                retval = m_btSocket != null && m_btSocket.IsConnected && m_btSocket.RemoteDevice.Address == deviceParam.DeviceAdress;
            }
            else if (m_btSocket != null) {
                retval = m_btSocket.IsConnected;
            }
            else {
                retval = false;
            }

            return retval;
        }

        public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            // Forwards KitKat scan results to the callback built in scanStartBLE.
            m_leScanCallBack.OnLeScan(device, rssi, scanRecord);
        }

        // Returns the addresses of all bonded devices.
        public List<string> getDeviceByAddress()
        {
            var retval = new List<string>();

            foreach (BluetoothDevice d in Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BondedDevices)
            {
                retval.Add(d.Address);
            }

            return retval;
        }

        // A blocking read of up to size bytes into buffer. Returns 0 when the socket is not
        // connected or the read throws.
        public int readValueClassic(byte[] buffer, int size)
        {
            try {
                if (m_btSocket.IsConnected) {
                    return m_btSocket.InputStream.Read(buffer, 0, size);
                }
                else {
                    return 0;
                }
            }
            catch (Exception) {
            }

            return 0;
        }

        // Polls for up to 11 tries, 10 ms apart, and reads at most 102400 bytes in one Read. The
        // stream stays open: closing it would close the socket.
        public byte[] readValueClassic()
        {
            try {
                if (m_btSocket.IsConnected) {
                    int cnt = 0;
                    do {
                        // Checking availability first keeps Read from blocking when nothing has
                        // arrived.
                        if (m_btSocket.InputStream.IsDataAvailable()) {
                            int lenBuff = 102400;
                            byte[] buffer = new byte[lenBuff];
                            int size = m_btSocket.InputStream.Read(buffer, 0, lenBuff);

                            // Trims to the bytes actually read, so 37 bytes read give a 37-byte
                            // array.
                            byte[] value = new byte[size];
                            Array.Copy(buffer, value, size);

                            return value;
                        }
                        else {
                            cnt++;
                            System.Threading.Thread.Sleep(10);
                        }
                    } while (cnt <= 10);
                }
            }
            catch (Exception) { }

            return null;
        }

        // Returns size whenever the socket is connected, whether or not Write succeeded. Returns
        // -1 when there is no socket or it is not connected.
        public int writeValueClassic(byte[] buffer, int size)
        {
            int retval = size;

            if (m_btSocket != null) {
                if (m_btSocket.IsConnected) {
                    try {
                        System.IO.Stream os = m_btSocket.OutputStream;

                        os.Write(buffer, 0, size);
                        os.Flush();
                    }
                    catch (Exception) {
                    }

                    return retval;
                }
                else {
                    return -1;
                }
            }
            else {
                return -1;
            }
        }

        // BLE用のスキャナー
        private class BleScanCallBackLe : Java.Lang.Object, BluetoothAdapter.ILeScanCallback
        {
            private readonly Dictionary<string, PeripheralParams> _btDevices;
            private readonly Dictionary<string, int> _btRssi;

            public BleScanCallBackLe(Dictionary<string, PeripheralParams> devices, Dictionary<string, int> rssis)
            {
                _btDevices = devices;
                _btRssi = rssis;
            }

            public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
            {
                // A repeated advertisement replaces the entry, discarding any GATT or
                // characteristics stored on the old one.
                _btDevices[device.Address] = new PeripheralParams();
                _btDevices[device.Address].device = device;
                _btRssi[device.Address] = rssi;
            }
        }

        private class BleScanCallBack : ScanCallback
        {
            private readonly Dictionary<string, PeripheralParams> _btDevices;
            private readonly Dictionary<string, int> _btRssi;

            public BleScanCallBack(Dictionary<string, PeripheralParams> devices, Dictionary<string, int> rssis)
            {
                _btDevices = devices;
                _btRssi = rssis;
            }

            public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
            {
                // Same replacement rule as the legacy handler: each result creates a new
                // PeripheralParams for its address.
                _btDevices[result.Device.Address] = new PeripheralParams();
                _btDevices[result.Device.Address].device = result.Device;
                _btRssi[result.Device.Address] = result.Rssi;
            }
        }

        public class BGattCallback : BluetoothGattCallback
        {
            /// <summary>
            /// On connect, the gatt is stored and service discovery starts; on disconnect or a
            /// failed status, the GATT is closed and its reference cleared. Exceptions, such as an
            /// unscanned address, are swallowed.
            /// </summary>
            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                try {
                    PeripheralParams peripheral = m_bleDevices[gatt.Device.Address];

                    if (status != GattStatus.Success)
                    {
                        gatt.Close();
                        if (peripheral.peripheral == gatt) peripheral.peripheral = null;
                        if (status.ToString().Equals("19")) { }
                        else if (status.ToString().Equals("133")) { }
                        else if (status.ToString().Equals("135")) { }
                        else { }
                    }
                    else
                    {
                        if (newState == ProfileState.Connected)
                        {
                            // The GATT is stored before discovery, since OnServicesDiscovered and
                            // the write methods read it from the entry.
                            peripheral.peripheral = gatt;
                            peripheral.peripheral.DiscoverServices();
                        } else if (newState == ProfileState.Disconnected) {
                            // Close releases the GATT client, and clearing the reference makes
                            // writes skip this peripheral.
                            peripheral.peripheral.Close();
                            peripheral.peripheral = null;
                            peripheral = null;
                        } else {
                        }
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Stores the GATT, then passes only the services whose UUID equals m_suuid on to
            /// characteristic setup. Any non-success status disconnects.
            /// </summary>
            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                m_bleDevices[gatt.Device.Address].peripheral = gatt;
                PeripheralParams peripheral = m_bleDevices[gatt.Device.Address];
                if (peripheral == null) return;

                if (status == GattStatus.Success)
                {
                    foreach (BluetoothGattService service in peripheral.peripheral.Services)
                    {
                        if (service.Uuid.Equals(m_suuid))
                        {
                            didDiscoverCharacteristicsForService(peripheral, service, gatt);
                        }
                    }
                }else{
                    if (status == GattStatus.Failure)
                    {
                        peripheral.peripheral.Disconnect();
                    }
                    else
                    {
                        peripheral.peripheral.Disconnect();
                    }
                }
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {


            }

            public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                byte[] data = characteristic.GetValue();
            }

            public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                byte[] data = characteristic.GetValue();

                if (status != GattStatus.Success)
                {
                }
            }

            public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
            {
                if (status != GattStatus.Success)
                {
                }
            }

            public override void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
            {
                if (status != GattStatus.Success)
                {
                }
            }

            public override void OnMtuChanged(BluetoothGatt gatt, int arg, GattStatus status)
            {
            }

            public override void OnReadRemoteRssi(BluetoothGatt gatt, int arg, GattStatus status)
            {

            }

            public override void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
            {
            }


            /// <summary>
            /// Sleeps 500 ms on the callback thread before issuing operations. For each
            /// characteristic, it enables local notification, requests a read and writes the
            /// indication value to every descriptor. Characteristics with Notify also get the
            /// notification value.
            /// </summary>
            void didDiscoverCharacteristicsForService(PeripheralParams obj, BluetoothGattService service, BluetoothGatt gatt)
            {
                Thread.Sleep(500);

                foreach (BluetoothGattCharacteristic characteristic in service.Characteristics)
                {
                    // This only changes local delivery on the phone. The descriptor writes below
                    // are what ask the peripheral to send.
                    bool notify=m_bleDevices[gatt.Device.Address].peripheral.SetCharacteristicNotification(characteristic, true);
                    m_bleDevices[gatt.Device.Address].peripheral.ReadCharacteristic(characteristic);

                    if (notify) {
                        foreach (BluetoothGattDescriptor desc in characteristic.Descriptors)
                        {
                            desc.SetValue(BluetoothGattDescriptor.EnableIndicationValue.ToArray());
                            m_bleDevices[gatt.Device.Address].peripheral.WriteDescriptor(desc);
                        }

                        if (characteristic.Properties.HasFlag(GattProperty.Notify)) {
                            foreach (BluetoothGattDescriptor descriptor in characteristic.Descriptors)
                            {
                                descriptor.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray());
                                m_bleDevices[gatt.Device.Address].peripheral.WriteDescriptor(descriptor);
                            }
                        }

                        // The test is exact equality, so Write | WriteNoResponse is not Write, and
                        // that characteristic becomes characteristicsRead. Only characteristics
                        // whose notification was enabled are assigned to either field.
                        if(characteristic.Properties==GattProperty.Write) {
                            m_bleDevices[gatt.Device.Address].characteristics = characteristic;
                        }
                        else {
                            m_bleDevices[gatt.Device.Address].characteristicsRead = characteristic;
                        }
                    }

                    m_bleDevices[gatt.Device.Address].peripheral = gatt;
                }
            }
        }
    }
}

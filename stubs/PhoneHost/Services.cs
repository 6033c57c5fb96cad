// The phone's services behind the shared interfaces, registered as torvemex.Droid registers its own
// ([assembly: Dependency]): files in the data folder, image work and EXIF handed on to Magick.NET,
// the picker, screen sizes, Firebase (plain stand-ins: remote config answers with the defaults the
// app sets), the radio and USB port joined to the Torvemex stand-in, and the GPS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ImageMagick;
using Plugin.Geolocator.Abstractions;
using torvemex;
using Xamarin.Forms;

[assembly: Dependency(typeof(PhoneHost.Storage_host))]
[assembly: Dependency(typeof(PhoneHost.Util_host))]
[assembly: Dependency(typeof(PhoneHost.ImageUtil_host))]
[assembly: Dependency(typeof(PhoneHost.ExifEdit_host))]
[assembly: Dependency(typeof(PhoneHost.MediaPicker_host))]
[assembly: Dependency(typeof(PhoneHost.DeviceProperty_host))]
[assembly: Dependency(typeof(PhoneHost.FirebaseConfig_host))]
[assembly: Dependency(typeof(PhoneHost.FirebaseAnalytics_host))]
[assembly: Dependency(typeof(PhoneHost.FirebaseDatabase_host))]
[assembly: Dependency(typeof(PhoneHost.Bluetooth_host))]
[assembly: Dependency(typeof(PhoneHost.Usb_host))]

namespace PhoneHost
{
    static class Dates
    {
        // The app writes Java date patterns: "aa" is the AM/PM marker.
        public static string Format(string java) => java.Replace("aa", "tt");
        public static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");
    }

    public class Storage_host : IStorage
    {
        public string getStoragePath(e_StoragePath path)
        {
            return Path.Combine(Phone.Current.DataFolder, path.ToString()) + Path.DirectorySeparatorChar;
        }

        public string getUniqueName(string format = "dd.MMM yyyy aahh:mm.ss")
        {
            return "torvemex_" + DateTime.Now.ToString(Dates.Format(format), Dates.English);
        }

        public bool write(byte[] data, e_StoragePath path, string name, string date, string dateFomat = "yyyy:MM:dd HH:mm:ss", bool backup = false)
        {
            return write(data, getStoragePath(path) + name, date, dateFomat, backup);
        }

        /// <summary>A relative path such as "storage/emulated/0/Download/x" is under the phone's root, the data folder.</summary>
        static string OnPhone(string path) => Path.Combine(Phone.Current.DataFolder, path);

        public bool write(byte[] data, string path, string date, string dateFomat = "yyyy:MM:dd HH:mm:ss", bool backup = false)
        {
            return Write(data, path, FileMode.Create);
        }

        static bool Write(byte[] data, string path, FileMode mode)
        {
            if (data == null) return false;
            try
            {
                path = OnPhone(path);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = new FileStream(path, mode)) file.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>Appends, as on a phone.</summary>
        public bool WriteStream(byte[] data, string path) => Write(data, path, FileMode.Append);
        public bool WriteStream(byte[] data, e_StoragePath path, string name) => WriteStream(data, getStoragePath(path) + name);

        public byte[] read(e_StoragePath path, string name) => read(getStoragePath(path) + name);

        public byte[] read(string path) => File.Exists(OnPhone(path)) ? File.ReadAllBytes(OnPhone(path)) : null;

        public bool delete(e_StoragePath path, string name) => delete(getStoragePath(path) + name);

        public bool delete(string path)
        {
            if (!File.Exists(OnPhone(path))) return false;
            File.Delete(OnPhone(path));
            return true;
        }

        public string[] fileList(e_StoragePath path) => fileList(getStoragePath(path));

        public string[] fileList(string path)
        {
            if (!Directory.Exists(path)) return new string[0];
            return Directory.GetFiles(path, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        public void IntentImageEditor(string path)
        {
            Phone.Current.Log.Enqueue("edit " + path);
            // No editor activity is started, unlike an Android intent. The request only goes to
            // the phone's log and the console.
            Console.WriteLine("(the photo editor opens " + path + ")");
        }

        public void FileWriteTimeStamp(string path, string timestamp = "", string format = "yyyy:MM:dd HH:mm:ss")
        {
            File.SetLastWriteTime(path, DateTime.ParseExact(timestamp, Dates.Format(format), Dates.English));
        }

        public string FileReadTimeStamp(string path, string format = "yyyy:MM:dd HH:mm:ss")
        {
            return File.GetLastWriteTime(path).ToString(Dates.Format(format), Dates.English);
        }
    }

    public class Util_host : IUtil
    {
        public int NetworkStateType() => 1;
        public string Buffer2Base64(byte[] buffer) => Convert.ToBase64String(buffer);
        public byte[] Base642Buffer(string base64) => Convert.FromBase64String(base64);
        public void ShareImage(string text, string path)
        {
            // No share sheet appears. The text and path are only logged and printed.
            Phone.Current.Log.Enqueue("share " + text + " " + path);
            Console.WriteLine("(share sheet: " + text + " " + path + ")");
        }
        public string AppVersionName() => typeof(App).Assembly.GetName().Version.ToString(3);
        public string AppVersionCode() => typeof(App).Assembly.GetName().Version.Revision.ToString();
        // No other app is installed on this phone.
        public bool UrlSchemeLine(string text, string path) => false;
        public bool UrlSchemeFB(string text, string path) => false;
        public bool UrlSchemeTW(string text, string path) => false;
        public bool UrlSchemeIG(string text, string path) => false;
    }

    public class ImageUtil_host : IImageUtil
    {
        public RawImage createRawImage(byte[] buf)
        {
            if (buf == null) return null;
            var info = new MagickImageInfo(buf);
            return new RawImage(buf, info.Width, info.Height);
        }

        public RawImage resize(byte[] buf, double w, double h)
        {
            if (buf == null) return null;
            using (var image = new MagickImage(buf))
            {
                image.Resize(new MagickGeometry((uint)w, (uint)h) { IgnoreAspectRatio = true });
                image.Format = MagickFormat.Png;
                return new RawImage(image.ToByteArray(), image.Width, image.Height);
            }
        }

        public RawImage trim(byte[] buf, double x, double y, double w, double h)
        {
            if (buf == null) return null;
            using (var image = new MagickImage(buf))
            {
                image.Crop(new MagickGeometry((int)x, (int)y, (uint)w, (uint)h));
                image.ResetPage();
                image.Format = MagickFormat.Jpeg;
                return new RawImage(image.ToByteArray(), image.Width, image.Height);
            }
        }

        // The app's drawables are blank placeholders.
        public byte[] GetDataFromResource(string name, string ext, string type = "drawable") => GetResource(name + ext);

        public byte[] GetResource(string file)
        {
            using (var image = new MagickImage(MagickColors.Transparent, 64, 64))
            {
                image.Format = file.Contains(".jpg") ? MagickFormat.Jpeg : MagickFormat.Png;
                return image.ToByteArray();
            }
        }

        /// <summary>The centred square, at most 1024 px a side.</summary>
        public byte[] Triming(byte[] data)
        {
            using (var image = new MagickImage(data))
            {
                var side = Math.Min(Math.Min(image.Width, image.Height), 1024u);
                image.Crop(new MagickGeometry((int)(image.Width - side) / 2, (int)(image.Height - side) / 2, side, side));
                image.ResetPage();
                image.Format = MagickFormat.Jpeg;
                return image.ToByteArray();
            }
        }

        /// <summary>Blend types (ImageUtil.BLEND_*): none, add, multiply, colour dodge as screen, the photo, tone, layer over.</summary>
        public byte[] BlendImage(byte[] data1, byte[] data2, int type, double alpha, double scale = 1.0)
        {
            if (type == ImageUtil.BLEND_NONE) return data1;
            using (var photo = new MagickImage(data1))
            {
                photo.Resize(new MagickGeometry((uint)(photo.Width * scale), (uint)(photo.Height * scale)) { IgnoreAspectRatio = true });
                if (type == ImageUtil.BLEND_TRANSFER)
                {
                    photo.Level(new Percentage(6), new Percentage(93));
                    photo.Modulate(new Percentage(100), new Percentage(70));
                    photo.GammaCorrect(1.4);
                }
                else if (type != ImageUtil.BLEND_NOMAL)
                {
                    using (var layer = new MagickImage(data2))
                    {
                        layer.Resize(new MagickGeometry(photo.Width, photo.Height) { IgnoreAspectRatio = true });
                        if (type != ImageUtil.BLEND_OVERLAY) layer.Evaluate(Channels.Alpha, EvaluateOperator.Multiply, alpha);
                        var op = type == ImageUtil.BLEND_ADD ? CompositeOperator.Plus : type == ImageUtil.BLEND_MULTIPLY ? CompositeOperator.Multiply
                               : type == ImageUtil.BLEND_COLORDODGE ? CompositeOperator.Screen : CompositeOperator.Over;
                        photo.Composite(layer, op, Channels.RGB);
                    }
                }
                photo.Format = MagickFormat.Jpeg;
                photo.Quality = 95;
                return photo.ToByteArray();
            }
        }
    }

    public class ExifEdit_host : IExifEdit
    {
        static void Edit(string path, Action<IExifProfile> change)
        {
            using (var image = new MagickImage(path))
            {
                var exif = image.GetExifProfile() ?? new ExifProfile();
                change(exif);
                image.SetProfile(exif);
                image.Write(path);
            }
        }

        static T Read<T>(string path, Func<IExifProfile, T> read)
        {
            using (var image = new MagickImage(path))
            {
                var exif = image.GetExifProfile();
                return exif == null ? default(T) : read(exif);
            }
        }

        // "35/1,30/1,0/100000" as the app writes it.
        static Rational[] Dms(string text) => text.Split(',').Select(r => r.Split('/')).Select(r => new Rational(uint.Parse(r[0]), uint.Parse(r[1]))).ToArray();

        public void AddExifLocation(string path, double lat, double lug, string latText, string lugText)
        {
            Edit(path, exif =>
            {
                exif.SetValue(ExifTag.GPSLatitude, Dms(latText));
                exif.SetValue(ExifTag.GPSLatitudeRef, lat < 0 ? "S" : "N");
                exif.SetValue(ExifTag.GPSLongitude, Dms(lugText));
                exif.SetValue(ExifTag.GPSLongitudeRef, lug < 0 ? "W" : "E");
            });
        }

        public void AddExifComment(string path, string comment)
        {
            // An 8-byte character code, then the text.
            Edit(path, exif => exif.SetValue(ExifTag.UserComment, System.Text.Encoding.ASCII.GetBytes("ASCII\0\0\0").Concat(System.Text.Encoding.UTF8.GetBytes(comment)).ToArray()));
        }

        public void AddExifTimeStamp(string path, string timestamp, string format = "yyyy:MM:dd HH:mm:ss")
        {
            var to = DateTime.ParseExact(timestamp, Dates.Format(format), Dates.English).ToString(Dates.Format(format), Dates.English);
            Edit(path, exif =>
            {
                exif.SetValue(ExifTag.DateTime, to);
                exif.SetValue(ExifTag.DateTimeOriginal, to);
                exif.SetValue(ExifTag.DateTimeDigitized, to);
            });
        }

        public Dictionary<string, string> ReadExifLocation(string path)
        {
            Func<Rational[], string> deg = r => (r[0].ToDouble() + r[1].ToDouble() / 60 + r[2].ToDouble() / 3600).ToString(CultureInfo.InvariantCulture);
            // One read of the file: both positions and the hemisphere refs.
            var gps = Read(path, exif => new
            {
                Lat = exif.GetValue(ExifTag.GPSLatitude)?.Value,
                Lug = exif.GetValue(ExifTag.GPSLongitude)?.Value,
                South = exif.GetValue(ExifTag.GPSLatitudeRef)?.Value == "S",
                West = exif.GetValue(ExifTag.GPSLongitudeRef)?.Value == "W",
            });
            if (gps?.Lat == null || gps.Lug == null)
                return new Dictionary<string, string> { { "lat", "35.7839101" }, { "lug", "139.7075718" } };
            return new Dictionary<string, string> { { "lat", (gps.South ? "-" : "") + deg(gps.Lat) }, { "lug", (gps.West ? "-" : "") + deg(gps.Lug) } };
        }

        public string ReadExifComment(string path)
        {
            var comment = Read(path, exif => exif.GetValue(ExifTag.UserComment)?.Value);
            if (comment == null || comment.Length < 8) return null;
            var unicode = System.Text.Encoding.ASCII.GetString(comment, 0, 8).StartsWith("UNICODE");
            return (unicode ? System.Text.Encoding.BigEndianUnicode : System.Text.Encoding.UTF8).GetString(comment, 8, comment.Length - 8).TrimEnd('\0');
        }

        public string ReadExifTimeStamp(string path, string format = "yyyy:MM:dd HH:mm:ss")
        {
            var time = Read(path, exif => exif.GetValue(ExifTag.DateTime)?.Value);
            if (time == null) return Storage.FileReadTimeStamp(path);
            return DateTime.ParseExact(time, "yyyy:MM:dd HH:mm:ss", Dates.English).ToString(Dates.Format(format), Dates.English);
        }
    }

    /// <summary>The picker waits for the person to name a file (the screen's "pick" action).</summary>
    public class MediaPicker_host : IMediaPicker
    {
        public void openGallery(IImagePicker d) => Phone.Current.Picker = d;
        public void openCamera(IImagePicker d) => Phone.Current.Picker = d;
    }

    public class DeviceProperty_host : IDeviceProperty
    {
        /// <summary>
        /// These are fixed sizes whatever the host's screen is. Pixels are three times the units on
        /// each side (1080 / 360 = 3, 1920 / 640 = 3). The app area is 24 units shorter than the
        /// screen, and the keyboard always takes 260.
        /// </summary>
        public Size getScreenPxSize() => new Size(1080, 1920);
        public Size getScreenSize() => new Size(360, 640);
        public Size getScreenAppSize() => new Size(360, 616);
        public Size getScreenKeyboradSize() => new Size(360, 260);
    }

    public class FirebaseConfig_host : IFirebaseConfig
    {
        // No remote fetch is made here: the values are the defaults the app sets.
        public Task<bool> initialize() => Task.FromResult(true);
        public string GetString(string key)
        {
            lock (Phone.Current.RemoteConfig) return Phone.Current.RemoteConfig.TryGetValue(key, out var v) ? v : "";
        }
        public void SetDefults(string key, string val)
        {
            lock (Phone.Current.RemoteConfig) Phone.Current.RemoteConfig[key] = val;
        }
    }

    public class FirebaseAnalytics_host : IFirebaseAnalytics
    {
        public void FirstAccsess() => SendEvent("CustomEvent", new Dictionary<string, string> { { "Event_type", "App_open" } });
        public void SendEvent(string logname, Dictionary<string, string> param)
        {
            // Events are not sent to Firebase Analytics. Each one is only queued in the phone's
            // log as "event <name> key=value,...".
            Phone.Current.Log.Enqueue("event " + logname + " " + string.Join(",", param.Select(p => p.Key + "=" + p.Value)));
        }
    }

    public class FirebaseDatabase_host : IFirebaseDatabase
    {
        public void SetValue(string path, string name, Dictionary<string, string> param)
        {
            // Nothing reaches a Firebase database. The values are kept in the phone's in-memory
            // dictionary under "path/name", as a copy of the given parameters, and a later call
            // with the same key replaces the earlier entry.
            lock (Phone.Current.Database) Phone.Current.Database[path + "/" + name] = new Dictionary<string, string>(param);
        }
    }

    /// <summary>The phone's radio: it sees the Torvemex stand-in while that is switched on.</summary>
    public class Bluetooth_host : IBluetooth
    {
        static TorvemexDevice Camera => Phone.Current.Camera;
        static bool m_connected { get => Camera.Connected; set => Camera.Connected = value; }

        public void initBLE() { }
        public void scanStartBLE() { }
        public void scanStopBLE() { }

        public BtDeviceParam nearDevice(string deviceNama)
        {
            if (!Camera.PowerOn || !Camera.Name.Contains(deviceNama)) return new BtDeviceParam();
            return new BtDeviceParam { DeviceName = Camera.Name, DeviceAdress = Camera.Address, DeviceRssi = "-50" };
        }

        public bool connectBLE(BtDeviceParam device) => Camera.PowerOn && device.DeviceAdress == Camera.Address;
        public void disconnectBLE() { }
        public bool IsConnectedBLE(BtDeviceParam device) => connectBLE(device);
        public void writeValueBLE(byte[] data) { }
        public byte[] readValueBLE() => null;

        public bool initClassic(string strUUID) => true;
        public int scanStartClassic() => 0;
        public void scanStopClassic() { }

        public bool connectClassic(BtDeviceParam deviceParam, string strUUID)
        {
            m_connected = Camera.PowerOn && deviceParam.DeviceAdress == Camera.Address;
            return m_connected;
        }

        public bool disconnectClassic()
        {
            m_connected = false;
            Camera.Disconnect();
            return true;
        }

        public int writeValueClassic(byte[] buffer, int size)
        {
            if (!m_connected || !Camera.PowerOn) return -1;
            Camera.Receive(buffer.Take(size).ToArray());
            return size;
        }

        public int readValueClassic(byte[] buffer, int size)
        {
            var data = readValueClassic() ?? new byte[0];
            var n = Math.Min(size, data.Length);
            Array.Copy(data, buffer, n);
            return n;
        }

        /// <summary>Waits up to about 110 ms and reads at most 102400 bytes, as on a phone.</summary>
        public byte[] readValueClassic()
        {
            if (!m_connected) return null;
            return Camera.Read(102400, 110);
        }

        /// <summary>
        /// This reports the radio as on without looking at any adapter.
        /// </summary>
        public bool isPowerOnClassic() => true;
        public List<string> findDevicesName(string strDeviceName) => Camera.Name.Contains(strDeviceName) ? new List<string> { Camera.Name } : new List<string>();
        public bool isConnetedClassic(BtDeviceParam deviceParam = null) => m_connected && Camera.PowerOn && (deviceParam == null || deviceParam.DeviceAdress == Camera.Address);
        public List<string> getDeviceByAddress() => new List<string> { Camera.Address };
    }

    /// <summary>The phone's USB port: the Torvemex stand-in answers commands and shows up as a disk.</summary>
    public class Usb_host : IUsb
    {
        static TorvemexDevice Camera => Phone.Current.Camera;

        public void init() { }
        public List<string> GetDeviceList() => Camera.UsbPlugged ? new List<string> { Camera.UsbDisk } : new List<string>();
        public bool SendCmd(string cmd)
        {
            if (!Camera.UsbPlugged) return false;
            Camera.Receive(System.Text.Encoding.ASCII.GetBytes(cmd));
            return true;
        }
        public byte[] ReadBuf() => Camera.UsbPlugged ? Camera.Read(1024, 100) : new byte[0];
        public bool IsConnect() => Camera.UsbPlugged;
        public void Open() { }
        public void Close() { }
    }

    public class Gps : IGeolocator
    {
        public double DesiredAccuracy { get; set; }
        /// <summary>
        /// Plugin.Geolocator waits for a real fix, honours the timeout and fills accuracy and time.
        /// This stub returns the phone's set latitude and longitude at once, ignores the timeout,
        /// and never reads DesiredAccuracy.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            return Task.FromResult(new Position { Latitude = Phone.Current.Latitude, Longitude = Phone.Current.Longitude });
        }
    }
}

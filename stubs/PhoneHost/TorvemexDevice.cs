// Plain stand-in for the Torvemex camera: it answers the text commands the app sends over the
// classic Bluetooth link and USB (shared/reference/jobs.md §4, and the protocol written at the top
// of torvemex/src/UtilBt.cs), streams sensor frames, holds its photos as JPEG files in a folder
// (sent ones move to "sent/"), and shows up as a USB disk (a folder).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace PhoneHost
{
    public class TorvemexDevice
    {
        public string Name { get; set; } = "Torvemex-7A21";
        public string Address { get; set; } = "00:1A:7D:DA:71:13";
        public string Uid { get; set; } = "TVX0001234";
        /// <summary>Firmware version, the get_status reply.</summary>
        public string Version { get; set; } = "0.11";
        public int Battery { get; set; } = 80;
        public string Serial { get; set; } = "";
        public int Resolution { get; set; } = 1;
        public bool PowerOn { get; set; } = true;
        public bool UsbPlugged { get; set; }
        /// <summary>The fuel gauge's readings, the mf_test_fg reply: a name and four values a line.</summary>
        public string FuelGauge { get; set; } = "voltage 120 118 121 119\ncurrent 45 47 46 44\ntemp 25 26 25 25";
        /// <summary>Sensor frames sent so far.</summary>
        public int SensorFrames => m_frame;
        /// <summary>The phone's classic Bluetooth link is open.</summary>
        public bool Connected { get; set; }
        public string PhotoFolder { get; }
        public string UsbDisk { get; }
        /// <summary>Every command line received, in order (a test reads it while the link adds).</summary>
        public ConcurrentQueue<string> Commands { get; } = new ConcurrentQueue<string>();

        readonly List<byte> m_out = new List<byte>();
        readonly List<byte> m_in = new List<byte>();
        Timer m_sensor;
        int m_frame;
        string m_current;
        List<byte> m_firmware;
        int m_firmwareSize;
        string m_firmwareSha1;

        public TorvemexDevice(string folder)
        {
            PhotoFolder = Path.GetFullPath(folder);
            UsbDisk = Path.Combine(PhotoFolder, "usb");
            Directory.CreateDirectory(Path.Combine(PhotoFolder, "sent"));
            Directory.CreateDirectory(UsbDisk);
        }

        /// <summary>Photos not sent yet, oldest name first.</summary>
        public string[] Photos => Directory.GetFiles(PhotoFolder, "*.jpg").OrderBy(f => f, StringComparer.Ordinal).ToArray();

        public void Receive(byte[] data)
        {
            lock (m_in)
            {
                m_in.AddRange(data);
                int end;
                while (m_firmware != null ? m_in.Count > 0 : (end = m_in.IndexOf(0x0A)) >= 0)
                {
                    if (m_firmware != null)
                    {
                        Firmware();
                        continue;
                    }
                    end = m_in.IndexOf(0x0A);
                    var line = Encoding.ASCII.GetString(m_in.Take(end).ToArray()).TrimEnd('\r');
                    m_in.RemoveRange(0, end + 1);
                    Commands.Enqueue(line);
                    Handle(line);
                }
            }
        }

        /// <summary>What the device has sent, waiting up to wait ms for the first byte.</summary>
        public byte[] Read(int max, int wait)
        {
            for (int t = 0; ; t += 10)
            {
                lock (m_out)
                {
                    if (m_out.Count > 0 || t >= wait)
                    {
                        var n = Math.Min(max, m_out.Count);
                        var data = m_out.Take(n).ToArray();
                        m_out.RemoveRange(0, n);
                        return data;
                    }
                }
                Thread.Sleep(10);
            }
        }

        public void Disconnect()
        {
            Sensor(false);
            lock (m_out) m_out.Clear();
        }

        /// <summary>The firmware image that follows "mf_fw_update_st binary file sha1 size"; a good one
        /// ("TORVEMEX FW &lt;version&gt;") becomes the running version.</summary>
        void Firmware()
        {
            var n = Math.Min(m_in.Count, m_firmwareSize - m_firmware.Count);
            m_firmware.AddRange(m_in.Take(n));
            m_in.RemoveRange(0, n);
            if (m_firmware.Count < m_firmwareSize) return;
            var image = m_firmware.ToArray();
            m_firmware = null;
            var sha1 = string.Concat(System.Security.Cryptography.SHA1.HashData(image).Select(b => b.ToString("x2")));
            var text = Encoding.ASCII.GetString(image);
            if (sha1 == m_firmwareSha1 && text.StartsWith("TORVEMEX FW "))
            {
                Version = text.Substring("TORVEMEX FW ".Length);
                Reply("mf_fw_update_st pass");
            }
            else Reply("mf_fw_update_st fail");
        }

        void Send(byte[] data)
        {
            lock (m_out) m_out.AddRange(data);
        }

        void Reply(string text) => Send(Encoding.ASCII.GetBytes(text + "\n"));

        void Handle(string line)
        {
            var words = line.Split(' ');
            var cmd = words[0];
            switch (cmd)
            {
                case "get_status": Reply("get_status " + Version); break;
                case "get_uid": Reply("get_uid " + Uid); break;
                case "get_fwinfo": Reply("get_fwinfo " + Version); break;
                case "get_battery": Reply("get_battery " + Battery); break;
                case "get_btaddr": Reply("get_btaddr " + Address.Replace(":", "")); break;
                case "get_datetime": Reply("get_datetime pass " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")); break;
                case "set_log_sensor": Sensor(words.ElementAtOrDefault(1) == "on"); break;
                case "set_resolution":
                    int res;
                    if (int.TryParse(words.ElementAtOrDefault(1), out res) && (res == 0 || res == 1)) { Resolution = res; Reply("set_resolution pass"); }
                    else Reply("set_resolution fail");
                    break;
                case "reboot": case "dev_reboot": Disconnect(); break;
                case "mf_fw_update_st":
                    if (words.Length == 5 && int.TryParse(words[4], out m_firmwareSize)) { m_firmwareSha1 = words[3]; m_firmware = new List<byte>(); }
                    else Reply("mf_fw_update_st fail");
                    break;
                case "mf_test_sdram": Reply("SDRAM test all OK"); break;
                case "mf_test_fg": Reply(FuelGauge); break;
                case "mf_set_serial":
                    Serial = words.ElementAtOrDefault(1) ?? "";
                    Reply(Serial == "" ? "mf_set_serial fail" : "mf_set_serial pass");
                    break;
                case "mf_get_serial": Reply("mf_get_serial " + Serial); break;
                case "transfer_ready": Reply("transfer_ready pass"); break;
                case "iter_image":
                case "iter_image2":
                    var photos = Photos;
                    m_current = photos.FirstOrDefault();
                    if (m_current == null) Reply(cmd + " 0");
                    else if (cmd == "iter_image") Reply(cmd + " " + photos.Length + " " + Path.GetFileName(m_current));
                    else Reply(cmd + " " + photos.Length + " " + File.GetLastWriteTime(m_current).ToString("yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + Path.GetFileName(m_current));
                    break;
                case "image_start":
                    if (m_current == null || !File.Exists(m_current)) { Reply("image_start fail"); break; }
                    var jpeg = File.ReadAllBytes(m_current);
                    Send(new byte[] { torvemex.UtilBt.HEADER_LSB, torvemex.UtilBt.HEADER_MSB });
                    Send(Encoding.ASCII.GetBytes(jpeg.Length + "\n"));
                    for (int i = 0; i < jpeg.Length; i += torvemex.UtilBt.CHUNK_SIZE)
                        Send(jpeg.Skip(i).Take(torvemex.UtilBt.CHUNK_SIZE).ToArray());
                    File.Move(m_current, Path.Combine(PhotoFolder, "sent", Path.GetFileName(m_current)), true);
                    m_current = null;
                    break;
                // Factory and self-test commands: the stand-in's hardware always passes.
                case "dev_sd_rate": case "dev_camera_get_exposure": case "mf_get_pmic_reg": case "dev_gasguage_get_reg":
                case "mf_set_model": case "dev_pmic_set_charger": case "dev_test_led": case "dev_make_sound":
                case "format": case "init_config": case "mf_format": case "mf_file_remove": case "dev_log": case "dev_blink":
                    Reply(cmd + " pass");
                    break;
                default: Reply(cmd + " fail"); break;
            }
        }

        /// <summary>Sensor frames at 100 Hz, sent ten at a time: 0xAA 0x55, two spare bytes, five float32; none while switched off.</summary>
        void Sensor(bool on)
        {
            m_sensor?.Dispose();
            m_sensor = null;
            if (!on) return;
            m_sensor = new Timer(_ =>
            {
                if (!PowerOn) return;
                var data = new List<byte>();
                for (int i = 0; i < 10; i++, m_frame++)
                {
                    data.AddRange(new byte[] { 0xAA, 0x55, (byte)m_frame, 0 });
                    var blink = m_frame % 150 < 15 ? 1.5f : 0f;
                    foreach (var v in new[] { blink, (float)Math.Sin(m_frame / 20.0), 0.2f, blink / 2, (float)Math.Cos(m_frame / 20.0) })
                        data.AddRange(BitConverter.GetBytes(v));
                }
                Send(data.ToArray());
            }, null, 100, 100);
        }
    }
}

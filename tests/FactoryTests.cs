/*
 * Drives the factory tools of a Debug build against the simulated camera on USB and Bluetooth.
 * Each test checks what the screen shows, the command lines the camera received, and the device
 * and factory logs the app writes under DOCUMENTS. Factory() opens the tools with USB plugged in.
 * Identified() adds a fresh log and runs the A0.1 step, which reads the camera's address, and most
 * tests start from one of these two. Each test gets its own phone and data folder from PhoneTest.
 */
using System.IO;
using System.Linq;
using torvemex.src.main.debug.factory.usb;
using Xunit;

namespace torvemex.Tests
{
    /// <summary>The factory tools, opened from the Settings row "開発" of a Debug build, with the camera on USB.</summary>
    public class FactoryTests : PhoneTest
    {
        /// <summary>
        /// Read anew at each use, so a Wait on it sees the app's latest write; the file is named
        /// after the camera's address without colons.
        /// </summary>
        string DeviceLog => File.ReadAllText(Docs("Devices/001A7DDA7113.txt"));

        void Factory()
        {
            Settings();
            Act("tap 開発");
            See("[ログ初期化]");
            // The tools are opened first and USB is plugged in afterwards, so every test here
            // starts with the camera reachable over USB.
            Act("usb on");
        }

        /// <summary>A new log, then A0.1: the camera's UID and Bluetooth address.</summary>
        void Identified()
        {
            Factory();
            Act("tap ログ初期化");
            See("! USB: ログ作成");
            Act("choose OK");
            Act("tap A0.1.ファイル読み書きテスト");
            See("! USB: dev_sd_rate pass");
            Act("choose OK");
            // 001A7DDA7113 is the camera address 00:1A:7D:DA:71:13 with its colons dropped, as the
            // get_btaddr reply carries it.
            See("[001A7DDA7113]");
        }

        [Fact]
        public void IdentifiedCameraIsLoggedAndTheLogIsSavedToTheFactoryLog()
        {
            Identified();
            // The log keeps the whole reply line, command word included, so with the default UID
            // the uid value reads "get_uid TVX0001234".
            Assert.Contains("\"uid\":\"get_uid " + Phone.Camera.Uid, DeviceLog);
            Act("tap [ログ保存]");
            See("! USB: :ログ保存完了");
            // Saving must add this device to FACTORY_LOG.txt and leave no TEMP_LOG.txt behind.
            Assert.Contains("\"device\":\"001A7DDA7113\"", File.ReadAllText(Docs("FACTORY_LOG.txt")));
            Assert.False(File.Exists(Docs("TEMP_LOG.txt")));
        }

        [Fact]
        public void InitialiseCopiesTheFirmwareFromDownloadToTheUsbDisk()
        {
            // The phone's shared Download folder, inside this test's data folder, where the tools
            // look for the BT121 firmware files.
            var download = Path.Combine(Data, "storage", "emulated", "0", "Download");
            Directory.CreateDirectory(download);
            File.WriteAllText(Path.Combine(download, "BT121_FW.dfu"), "dfu");
            File.WriteAllText(Path.Combine(download, "BT121_FW.bin"), "bin");
            Factory();
            Act("tap 初期化");
            See("! USB: ファイル書き込み完了");
            // The copy keeps the content: the "dfu" text written above must reach the USB disk
            // unchanged.
            Assert.Equal("dfu", File.ReadAllText(Path.Combine(Phone.Camera.UsbDisk, "BT121_FW.dfu")));
            Assert.True(File.Exists(Path.Combine(Phone.Camera.UsbDisk, "BC_NVRAM.CFG")));
            Act("choose OK");
            See("[初期化] (dark grey)");
            Act("choose OK");
            Act("tap A0.0.ファイル書き込み準備");
            See("! USB: ファイル書き込み完了");
            Assert.True(File.Exists(Path.Combine(Phone.Camera.UsbDisk, "BC_DEBUG.CFG")));
        }

        [Fact]
        public void InitialiseWithoutTheFirmwareFilesSaysSoAndTheToolsGoOn()
        {
            Factory();
            Act("tap 初期化");
            // With no firmware files in Download, the step still ends dark grey and later tools
            // stay usable.
            See("! USB: dfu,bin読み込み失敗。");
            See("[初期化] (dark grey)");
            Assert.False(File.Exists(Path.Combine(Phone.Camera.UsbDisk, "BT121_FW.dfu")));
            Act("choose OK");
            Act("tap ログ初期化");
            See("! USB: ログ作成");
        }

        [Fact]
        public void SelfTestsSendTheirCommandsAndLogThePass()
        {
            Identified();
            Act("tap C1.[LED 赤]");
            See("[C1.[LED 赤]] (dark grey)");
            Act("tap D2.[サイバーガンシャッター]");
            // The two taps are logged under 11 and 20; waiting on the log lets both commands
            // arrive before they are checked.
            Wait(() => DeviceLog.Contains("\"11:pass\"") && DeviceLog.Contains("\"20:pass\""));
            // Commands holds each line exactly as received, so the arguments must match in full.
            Assert.Contains("dev_test_led red", Phone.Camera.Commands);
            Assert.Contains("dev_make_sound cybergun shutter", Phone.Camera.Commands);
        }

        [Fact]
        public void BatteryCheckShowsTheFuelGaugeTableAndBackReturns()
        {
            Factory();
            Act("tap B1.電流測定");
            See("バッテリーチェック");
            Assert.Contains("voltage 120 118 121 119", Screen.Render());
            Act("back");
            // Every reading in the default table lies within 0..200, so the step comes back dark
            // grey.
            See("[B1.電流測定] (dark grey)");
            // A reading out of 0..200 on any line of the reply fails the check.
            Phone.Camera.FuelGauge = "voltage 120 118 121 119\ncurrent 45 47 46 44\ntemp 25 26 25 250";
            Act("tap B1.電流測定");
            See("temp 25 26 25 250");
            Act("back");
            See("[B1.電流測定] (red)");
        }

        [Fact]
        public void ScannedBarcodeIsWrittenAsTheSerialAndReadBack()
        {
            Identified();
            Act("tap G1.[バーコード読み取り]開始");
            See("(barcode camera");
            Act("scan TVX-SN-0042");
            See("[[TVX-SN-0042]書き込み]");
            Act("tap [TVX-SN-0042]書き込み");
            // The write is not awaited on screen, so the test polls until the camera holds the
            // serial.
            Wait(() => Phone.Camera.Serial == "TVX-SN-0042");
            Act("tap .[シリアル]確認");
            See("! USB: mf_get_serial TVX-SN-0042");
            Assert.Contains("\"sn\":\"TVX-SN-0042\"", DeviceLog);
        }

        [Fact]
        public void ModelAndShippingStepsSendTheirCommands()
        {
            Factory();
            Act("tap G2_1.[サイバーガンモード]");
            See("[G2_1.[サイバーガンモード]] (dark grey)");
            Act("tap [format all]");
            See("! USB: format pass");
            Act("choose OK");
            Act("tap G3.[工場出荷]");
            // The shipping step needs more than the usual 15 s before its reboot notice appears.
            See("! USB: Torvemexが再起動されます。", 20);
            Act("tap [ファイル書き込みテスト]");
            See("[[ファイル書き込みテスト]] (orange)");
            var commands = Phone.Camera.Commands.ToList();
            Assert.Contains("mf_set_model cybergun", commands);
            // IndexOf finds the first occurrence, so the format sent earlier by [format all] is
            // the one compared; the order must be format, then init_config, then reboot.
            Assert.True(commands.IndexOf("format") < commands.IndexOf("init_config") && commands.IndexOf("init_config") < commands.IndexOf("reboot"));
        }

        [Fact]
        public void BluetoothPageTalksToTheCameraTakesAPhotoAndPairs()
        {
            Identified();
            Act("tap F.[Bluetooth]");
            Act("tap Connect");
            See("! BT: 接続開始");
            Act("choose OK");
            See("! BT: Connect");
            Act("choose Finish");
            See("get_fwinfo 0.11");
            Act("tap date");
            See("get_datetime pass");
            Act("tap Photo");
            Wait(() => Phone.Log.Any(l => l.StartsWith("edit " + Path.Combine(Data, "PICTRUES", "factory"))));
            // The test setup put three photos in the camera; taking one moves it to sent, which
            // leaves two.
            Assert.Equal(2, Directory.GetFiles(Phone.Camera.PhotoFolder, "*.jpg").Length);
            Act("tap sencor");
            See("! Sencer: ");
            Act("choose OK");
            // At the camera's 100 frames a second, frame 300 is about 3 s of streaming.
            ChartTakesAllSensorFrames(300);
            See("! Sencer: 終了");
            Act("choose OK");
            Act("tap ペアリング");
            See("(carousel page 0, swipe)");
            Act("tap Close");
            See("== factoryPage");
        }

        [Fact]
        public void AStepWithTheCameraUnpluggedIsLoggedAsFailed()
        {
            Identified();
            Act("usb off");
            Act("tap C1.[LED 赤]");
            See("[C1.[LED 赤]] (red)");
            // With USB off the LED step is logged under 11 as fail instead of pass.
            Wait(() => DeviceLog.Contains("\"11:fail\""));
        }

        [Fact]
        public void PairingBeforeTheAddressIsReadAsksForIt()
        {
            // btAddress is set through its type name and so outlives a single test; clearing it
            // keeps an address read by an earlier test from counting.
            factoryUsb.btAddress = "";
            Factory();
            Act("tap F.[Bluetooth]");
            Act("tap ペアリング");
            See("! USB: アドレスが受け取れていない");
        }
    }
}

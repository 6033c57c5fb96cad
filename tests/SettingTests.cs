/*
 * Drives the Settings page against the simulated camera, the simulated servers and the cloud
 * files. Each test opens Settings first and then checks navigation, the terms page and the
 * tutorial replay. Other tests cover the firmware check and update, the resolution change, the FAQ
 * link, the name edit and the icon pick. Results are read from the camera's state, from the phone
 * log or from the files the app writes in DOCUMENTS and cloud.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace torvemex.Tests
{
    public class SettingTests : PhoneTest
    {
        [Fact]
        public void SettingsButtonOpensSettingsAndBackReturnsToMain()
        {
            Settings();
            Act("tap <BACK");
            See("== mainPage");
        }

        [Fact]
        public void TermsOpenFromSettingsAndCloseBackToSettings()
        {
            Settings();
            Act("tap Terms and Conditions");
            See("第１条");
            // Closing the terms returns to Settings, and opening them a second time shows the
            // TermsOfService page again.
            Act("tap 閉じる");
            See("== settingPage");
            Act("tap Terms and Conditions");
            See("== TermsOfService");
        }

        [Fact]
        public void FirmwareCheckReportsUpToDateAndShowsTheCameraVersion()
        {
            Settings();
            Act("tap FW/UPDATE");
            See("Check FW version");
            // The first OK starts the check. The second OK dismisses the up-to-date dialog, after
            // which Settings shows the camera's 0.11.
            Act("choose OK");
            See("Your TORVEMEX is up-to-date");
            Act("choose OK");
            See("Firmware : 0.11");
        }

        [Fact]
        public void NewerFirmwareIsDownloadedAndSentToTheCamera()
        {
            // Publishing 0.12 makes the server newer than the camera's 0.11, which the dialog
            // shows as "0.11 -> 0.12".
            Phone.Servers.PublishFirmware("0.12", "pr171001.bin", Encoding.ASCII.GetBytes("TORVEMEX FW 0.12"));
            Settings();
            Act("tap FW/UPDATE");
            See("Check FW version");
            Act("choose OK");
            See("FW : 0.11 -> 0.12");
            Act("choose OK");
            See("When your TORVEMEX is off");
            // The camera reports 0.12 only after the published bytes have reached it. After the
            // last OK, the FW document's firmware_version reads "----".
            Wait(() => Phone.Camera.Version == "0.12");
            Act("choose OK");
            Wait(() => File.ReadAllText(Docs("FW")).Contains("\"firmware_version\":\"----\""));
        }

        [Fact]
        public void ResolutionChangeSendsTheChosenResolution()
        {
            // The camera starts at resolution 1, and choosing 1.2M pixels leaves it at 0.
            Phone.Camera.Resolution = 1;
            Settings();
            Act("tap Resolution Change");
            See("1.2M pixels");
            Act("choose 1.2M pixels");
            See("Turn on the TORVEMEX");
            Assert.Equal(0, Phone.Camera.Resolution);
        }

        [Fact]
        public void FaqOpensTheFaqPage()
        {
            Settings();
            Act("tap FAQ");
            Wait(() => Phone.Log.Contains("open https://www.vendor.example/faq/"));
        }

        [Fact]
        public void EditedNameIsSavedAndSentToTheCloudAccount()
        {
            Account("hanako@example.com", "pw", "Hanako");
            Directory.CreateDirectory(Path.Combine(Data, "DOCUMENTS"));
            // The USER document ties the app to cloud user 1, so a name edit updates both this
            // file and the cloud's username.
            File.WriteAllText(Docs("USER"), "{\"UserId\":\"1\",\"UserName\":\"Hanako\"}");
            Settings();
            Act("type entryName Taro");
            Wait(() => File.ReadAllText(Docs("USER")).Contains("\"UserName\":\"Taro\""));
            Wait(() => File.ReadAllText(Path.Combine(Data, "cloud", "accounts.json")).Contains("\"username\":\"Taro\""));
        }
    
        [Fact]
        public void PickedIconIsScaledDownAndStored()
        {
            Settings();
            Act("tap icon");
            See("! pick a photo");
            var photo = Path.Combine(Data, "me.jpg");
            // A 1000×500 picture comes back as a 200×100 icon: both sides are divided by 5, which
            // keeps the 2:1 shape.
            using (var image = new ImageMagick.MagickImage(ImageMagick.MagickColors.Red, 1000, 500))
                image.Write(photo, ImageMagick.MagickFormat.Jpeg);
            Act("pick " + photo);
            Wait(() => File.Exists(Docs("USER_ICON")));
            var icon = new ImageMagick.MagickImageInfo(File.ReadAllBytes(Docs("USER_ICON")));
            Assert.Equal((200u, 100u), (icon.Width, icon.Height));
        }
    
        [Fact]
        public void FirmwareCheckWithoutTheCloudManifestReportsANetworkError()
        {
            // Without latest.json in the cloud folder, the firmware check ends in the
            // network-error dialog.
            File.Delete(Path.Combine(Data, "cloud", "fw", "latest.json"));
            Settings();
            Act("tap FW/UPDATE");
            See("Check FW version");
            Act("choose OK");
            See("! FW: NetWork Error");
        }
    
        [Fact]
        public void TutorialReplaysOverSettingsAndCancelClosesIt()
        {
            Settings();
            Act("tap Tutorial");
            See("(carousel page 0, swipe)");
            // The tutorial opens as a carousel with the TUTORIAL header, and CANCEL restores the
            // SETTING header and removes the carousel.
            Assert.Contains("TUTORIAL #header_label_mode", Screen.Render());
            Act("tap <CANCEL");
            See("SETTING #header_label_mode");
            Wait(() => !Screen.Render().Contains("carousel"));
        }
    }
}

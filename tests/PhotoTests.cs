/*
 * Runs photo transfers from the simulated camera and checks the results in the app's data folder,
 * in the simulated cloud and on the rendered screen. Most tests start from Pulled, which brings a
 * paired app to the main page and pulls the camera's photos. Each of these tests then acts on the
 * top card: saving, discarding, sharing, reading its EXIF data or tapping its filter. The last two
 * tests check that nothing is transferred when no camera is paired or when the camera is off.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace torvemex.Tests
{
    public class PhotoTests : PhoneTest
    {
        [Fact]
        public void PullingDownLoadsTheCameraPhotosAsCardsAndFiles()
        {
            Paired();
            Start();
            See("== mainPage");
            Act("swipe down layout_CenterPhoto");
            // The camera folder starts with three .jpg files, as the camera-off test shows, and
            // reaching zero means every photo has left the camera.
            Wait(() => Directory.GetFiles(Phone.Camera.PhotoFolder, "*.jpg").Length == 0, 30);
            var temp = Path.Combine(Data, "PICTRUES", "temp");
            // The pulled photos land in PICTRUES/temp, one file per camera photo, and keep the
            // camera's IMG_000 file-name prefix.
            Wait(() => Directory.Exists(temp) && Directory.GetFiles(temp).Length == 3);
            Assert.All(Directory.GetFiles(temp), f => Assert.Contains("IMG_000", f));
            See("#photoView");
        }
    
        void Pulled()
        {
            Paired();
            Start();
            See("== mainPage");
            Pull();
        }

        [Fact]
        public void SwipingACardLeftSavesItToTheGalleryAndUploadsIt()
        {
            Pulled();
            Act("swipe left");
            See("(image icon_save_animation2)");
            var dcim = Path.Combine(Data, "DCIM");
            // Saving creates DCIM with exactly one file, and the saved card's file drops out of
            // temp, so the count there goes from 3 to 2.
            Wait(() => Directory.Exists(dcim) && Directory.GetFiles(dcim).Length == 1);
            Wait(() => Directory.GetFiles(Path.Combine(Data, "PICTRUES", "temp")).Length == 2);
            // The uploaded record lands as photo_1.json with its shared field at "0", and its
            // image beside it as photo_1.jpg.
            Wait(() => File.ReadAllText(Path.Combine(Data, "cloud", "photos", "photo_1.json")).Contains("\"shared\":\"0\""));
            Assert.True(File.Exists(Path.Combine(Data, "cloud", "photos", "photo_1.jpg")));
            Wait(() => File.ReadAllText(Path.Combine(Data, "CACHE", "private", "LIST")).Contains("\"list\":[]"));
        }

        [Fact]
        public void SwipingACardRightDiscardsIt()
        {
            Pulled();
            Act("swipe right");
            // A discarded card also leaves temp, taking the count from 3 to 2, but DCIM is never
            // created.
            Wait(() => Directory.GetFiles(Path.Combine(Data, "PICTRUES", "temp")).Length == 2);
            Assert.False(Directory.Exists(Path.Combine(Data, "DCIM")));
        }

        [Fact]
        public void TheCommentTypedOnACardIsTheShareText()
        {
            Pulled();
            Act("type photoView_editor_comment Beach day");
            Act("tap share");
            // Only the start of the log line is fixed: the word share, the typed comment, then a
            // space.
            Wait(() => Phone.Log.Any(l => l.StartsWith("share Beach day ")));
            Assert.True(File.Exists(Path.Combine(Data, "CACHE", "share.jpg")));
        }

        [Fact]
        public void ReceivedPhotosCarryThePhonesPlaceAndTheCamerasDate()
        {
            // The camera file's write time and the phone's coordinates are set before the pull, so
            // the received photo carries both in its EXIF data.
            File.SetLastWriteTime(Path.Combine(Phone.Camera.PhotoFolder, "IMG_0000.jpg"), new System.DateTime(2026, 5, 1, 9, 30, 0));
            Phone.Latitude = 40.75;
            Phone.Longitude = -73.99;
            Pulled();
            var photo = Directory.GetFiles(Path.Combine(Data, "PICTRUES", "temp")).Single(f => f.Contains("IMG_0000"));
            var exif = new PhoneHost.ExifEdit_host();
            Assert.Equal("New York United States", exif.ReadExifComment(photo));
            // 9:30 on the set day comes back in the EXIF "yyyy:MM:dd HH:mm:ss" form.
            Assert.Equal("2026:05:01 09:30:00", exif.ReadExifTimeStamp(photo));
            Assert.StartsWith("40.7", exif.ReadExifLocation(photo)["lat"]);
            See("New York United States #label");
            // The saved copy keeps the hemisphere.
            Act("swipe left");
            var dcim = Path.Combine(Data, "DCIM");
            // Waiting for the cloud record means the save has finished before DCIM is read, and
            // Single requires exactly one file there.
            Wait(() => File.Exists(Path.Combine(Data, "cloud", "photos", "photo_1.json")));
            Assert.StartsWith("-73.9", exif.ReadExifLocation(Directory.GetFiles(dcim).Single())["lug"]);
        }

        [Fact]
        public void TappingACardMovesToTheNextFilter()
        {
            Pulled();
            // With no coordinates set, the top card's label reads Tokyo Japan. labels counts every
            // screen line that holds that text.
            Assert.Contains("Tokyo Japan", Screen.Render().Split('\n').Last(l => l.Contains("#label")));
            var labels = Screen.Render().Split('\n').Count(l => l.Contains("Tokyo Japan"));
            Act("tap photoView_box_filter");
            // The tap takes one Tokyo Japan line away, so the count ends at labels - 1.
            Wait(() => Screen.Render().Split('\n').Count(l => l.Contains("Tokyo Japan")) == labels - 1);
        }
    
        [Fact]
        public void PullingWithoutAPairedCameraAsksToPairInSettings()
        {
            Agreed();
            // Terms are agreed and a BLUETOOTH record is written by hand with an empty Pin, and
            // the app asks for pairing instead of talking to the camera.
            File.WriteAllText(Docs("BLUETOOTH"), "{\"Name\":\"BT121\",\"Adress\":\"00:00:00:00:00:01\",\"Pin\":\"\",\"Rssi\":\"-50\",\"Fw\":\"\"}");
            Start();
            See("== mainPage");
            Act("swipe down layout_CenterPhoto");
            See("! Pairing: SETTINGでペアリングをしてください。");
            // get_status is never sent, so the camera is not contacted at all.
            Assert.DoesNotContain("get_status", Phone.Camera.Commands);
        }

        [Fact]
        public void PullingFromACameraThatIsOffEndsTheTransferWithoutPhotos()
        {
            Phone.Camera.PowerOn = false;
            Paired();
            Start();
            See("== mainPage");
            Act("swipe down layout_CenterPhoto");
            See("TORVEMEX CONNECTING");
            // The connecting banner appears and then clears, while temp is never created and all 3
            // photos stay on the camera.
            Wait(() => !Screen.Render().Contains("TORVEMEX CONNECTING"));
            Assert.False(Directory.Exists(Path.Combine(Data, "PICTRUES", "temp")));
            Assert.Equal(3, Directory.GetFiles(Phone.Camera.PhotoFolder, "*.jpg").Length);
        }
    }
}

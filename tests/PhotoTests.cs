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
            Wait(() => Directory.GetFiles(Phone.Camera.PhotoFolder, "*.jpg").Length == 0, 30);
            var temp = Path.Combine(Data, "PICTRUES", "temp");
            Wait(() => Directory.Exists(temp) && Directory.GetFiles(temp).Length == 3);
            Assert.All(Directory.GetFiles(temp), f => Assert.Contains("IMG_000", f));
            See("#photoView");
        }
    
        /// <summary>Pulls the camera's photos and waits for the top card.</summary>
        void Pulled()
        {
            Paired();
            Start();
            See("== mainPage");
            Act("swipe down layout_CenterPhoto");
            Wait(() => Directory.GetFiles(Phone.Camera.PhotoFolder, "*.jpg").Length == 0, 30);
            See("<#torvemex>");
        }

        [Fact]
        public void SwipingACardLeftSavesItToTheGalleryAndQueuesItForUpload()
        {
            Pulled();
            Act("swipe left");
            var dcim = Path.Combine(Data, "DCIM");
            Wait(() => Directory.Exists(dcim) && Directory.GetFiles(dcim).Length == 1);
            Wait(() => File.Exists(Path.Combine(Data, "CACHE", "private", "LIST")));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Data, "PICTRUES", "temp")).Length);
        }

        [Fact]
        public void SwipingACardRightDiscardsIt()
        {
            Pulled();
            Act("swipe right");
            Wait(() => Directory.GetFiles(Path.Combine(Data, "PICTRUES", "temp")).Length == 2);
            Assert.False(Directory.Exists(Path.Combine(Data, "DCIM")));
        }

        [Fact]
        public void ShareHandsTheStampedPhotoToTheShareSheet()
        {
            Pulled();
            Act("tap share");
            Wait(() => Phone.Log.Exists(l => l.StartsWith("share #torvemex ")));
            Assert.True(File.Exists(Path.Combine(Data, "CACHE", "share.jpg")));
        }
    }
}

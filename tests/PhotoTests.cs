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
    }
}

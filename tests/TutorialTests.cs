using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace torvemex.Tests
{
    public class TutorialTests : PhoneTest
    {
        /// <summary>The first tutorial with the terms agreed, moved on to its pairing page.</summary>
        void ToPairingPage()
        {
            Agreed();
            Start();
            See("(carousel page 0, swipe)");
            Act("swipe left");
            Act("swipe left");
        }

        [Fact]
        public void TutorialPairsTheCameraAndStoresIt()
        {
            ToPairingPage();
            See("! Pairing: " + Phone.Camera.Name);
            Act("choose Start");
            See("(carousel page 3", 20);
            Assert.Contains("\"Name\":\"" + Phone.Camera.Name + "\"", File.ReadAllText(Docs("BLUETOOTH")));
            Act("tap SKIP>");
            See("== mainPage");
        }

        [Fact]
        public void PairingFindsNoCameraThatIsOffAndOffersARescan()
        {
            Phone.Camera.PowerOn = false;
            ToPairingPage();
            See("! Bluetooth: ReScan");
            Assert.False(File.Exists(Docs("BLUETOOTH")));
        }

        [Fact]
        public void SensorTestDrawsTheCameraSensorFrames()
        {
            Paired();
            Start();
            See("== mainPage");
            Act("tap btn_setting");
            Act("tap Sensor Test");
            See("(carousel page 0, swipe)");
            Act("swipe left");
            See("! Bluetooth: Connect");
            Act("choose OK");
            // The chart's line on the screen: each of the five series has points.
            Wait(() => Regex.Matches(Screen.Render(), @"line \d: [1-9]\d* points, last ").Count == 5);
            Assert.Contains("set_log_sensor on", Phone.Camera.Commands);
            // The main page, still under Settings, asks the connected camera for its battery in the first seconds.
            ChartTakesAllSensorFrames(1200);
            // <CANCEL ends the 30 s session at once, so no later page or phone gets its stop.
            Act("tap header_btn_setteingDone");
            Wait(() => Phone.Camera.Commands.Last() == "set_log_sensor off");
            Assert.DoesNotContain("! Sensor: Stop", See("SETTING #header_label_mode"));
        }
    }
}

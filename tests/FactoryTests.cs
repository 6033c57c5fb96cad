using System.IO;
using torvemex.src.main.debug.factory.usb;
using Xamarin.Forms;
using Xunit;

namespace torvemex.Tests
{
    /// <summary>Nothing in the app opens the factory page (its settings row is hidden); the test opens it.</summary>
    public class FactoryTests : PhoneTest
    {
        [Fact]
        public void UsbStepSendsItsCommandAndLogsThePass()
        {
            Paired();
            Start();
            See("== mainPage");
            Phone.Invoke(() => Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new factoryPage())));
            See("[ログ初期化]");
            Act("usb on");
            Act("tap ログ初期化");
            Act("tap A0.1.ファイル読み書きテスト");
            See("! USB: dev_sd_rate pass");
            Act("choose OK");
            See("[001A7DDA7113]");
            Act("tap C1.[LED 赤]");
            // The step is logged as passed when it starts, and again with the camera's answer.
            Wait(() => Phone.Camera.Commands.Contains("dev_test_led red"));
            Wait(() => File.ReadAllText(Docs("Devices/001A7DDA7113.txt")) is var log && log.Contains("\"11:pass\"") && log.Contains("\"uid\":\"get_uid " + Phone.Camera.Uid));
        }
    }
}

using System;
using System.IO;
using System.Threading;
using PhoneHost;
using torvemex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torvemex.Tests
{
    /// <summary>A phone with an empty data folder, on which a test starts App as MainActivity does and acts as a person would.</summary>
    public abstract class PhoneTest
    {
        protected readonly string Data = Path.Combine(Path.GetTempPath(), "torvemex-test-" + Guid.NewGuid().ToString("N"));
        protected readonly Phone Phone;
        protected readonly Screen Screen;

        protected PhoneTest()
        {
            // The app before this one leaves no reader on the link, and its last delayed writes
            // (mainHeader saves APP 1 s after it is built) land before this phone's folder is used.
            Bluetooth.ReadClassicThreadStop();
            Thread.Sleep(1500);
            Phone = new Phone(Data, Path.Combine(Data, "camera"));
            Screen = new Screen(Phone);
            for (int i = 0; i < 3; i++)
                using (var image = new ImageMagick.MagickImage(ImageMagick.MagickColors.SkyBlue, 1280, 960))
                    image.Write(Path.Combine(Phone.Camera.PhotoFolder, "IMG_000" + i + ".jpg"), ImageMagick.MagickFormat.Jpeg);
        }

        protected string Docs(string name) => Path.Combine(Data, "DOCUMENTS", name);

        /// <summary>Terms agreed (and the help seen), as after the first start.</summary>
        protected void Agreed()
        {
            Directory.CreateDirectory(Path.Combine(Data, "DOCUMENTS"));
            File.WriteAllText(Docs("APP"), "{\"FirstBoot\":true,\"Contract\":true}");
        }

        /// <summary>Terms agreed and the camera paired, as after the first run.</summary>
        protected void Paired()
        {
            Agreed();
            File.WriteAllText(Docs("BLUETOOTH"), "{\"Name\":\"" + Phone.Camera.Name + "\",\"Adress\":\"" + Phone.Camera.Address + "\",\"Pin\":\"\",\"Rssi\":\"-50\",\"Fw\":\"\"}");
        }

        protected void Start() => Phone.Start(() => new App(360, 640));

        /// <summary>Paired, started, and Settings opened from the main page's button.</summary>
        protected void Settings()
        {
            Paired();
            Start();
            See("== mainPage");
            Act("tap btn_setting");
            See("== settingPage");
        }

        /// <summary>Pulls the camera's photos on the main page and waits for the top card.</summary>
        protected void Pull()
        {
            Act("swipe down layout_CenterPhoto");
            Wait(() => Directory.GetFiles(Phone.Camera.PhotoFolder, "*.jpg").Length == 0, 30);
            Wait(() => Screen.Render() is var screen && screen.Contains("<#torvemex>") && !screen.Contains("#label_reciveCnt"));
            // The cards settle (the stack is rebuilt and animated in) before a person touches them.
            var last = "";
            Wait(() => { var now = Screen.Render(); Thread.Sleep(1000); var same = now == last; last = now; return same; });
        }

        /// <summary>An account kept in the cloud, as one made earlier on another phone.</summary>
        protected void Account(string email, string password, string name)
        {
            using (var http = new System.Net.Http.HttpClient())
            {
                var form = new System.Net.Http.MultipartFormDataContent
                {
                    { new System.Net.Http.StringContent(name), "username" },
                    { new System.Net.Http.StringContent(email), "email" },
                    { new System.Net.Http.StringContent(password), "password" },
                };
                Assert.Contains("Success", http.PostAsync(Phone.Servers.BaseUrl + "/rest/index.php?request=createAccount", form).Result.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Once the camera has sent that many sensor frames (past any battery query of the main page,
        /// which reads the link for up to 3 s), counts 200 more, switches it off and waits until the
        /// chart has gained points for more than 40 % of them: two frames make a point, from every part
        /// of each received buffer.
        /// </summary>
        protected void ChartTakesAllSensorFrames(int after)
        {
            Func<int> lastX = () => int.TryParse(System.Text.RegularExpressions.Regex.Match(Screen.Render(), @"line 1: \d+ points, last \S+ at (\d+)").Groups[1].Value, out var x) ? x : 0;
            Wait(() => Phone.Camera.SensorFrames > after, 30);
            int x0 = lastX(), f0 = Phone.Camera.SensorFrames;
            Wait(() => Phone.Camera.SensorFrames > f0 + 200);
            Phone.Camera.PowerOn = false;
            var frames = Phone.Camera.SensorFrames - f0;
            Wait(() => lastX() - x0 > frames * 0.4);
            Phone.Camera.PowerOn = true;
        }

        /// <summary>Waits until the screen shows the text, and returns the screen.</summary>
        protected string See(string text, int seconds = 15)
        {
            var screen = "";
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(100))
            {
                screen = Screen.Render();
                if (screen.Contains(text)) return screen;
            }
            throw new Xunit.Sdk.XunitException("'" + text + "' not shown; the screen:\n" + screen);
        }

        protected void Act(string action) => Assert.Null(Screen.Act(action));

        protected void Wait(Func<bool> done, int seconds = 15)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(100))
            {
                // The app deletes a file before it writes it again.
                try { if (done()) return; } catch (IOException) { }
            }
            throw new Xunit.Sdk.XunitException("timed out; the screen:\n" + Screen.Render());
        }
    }
}

using Xamarin.Forms;
using Newtonsoft.Json;

namespace torvemex.src.main.debug.factory.usb
{
    public partial class factoryUsb : ContentView
    {
        /// <summary>
        /// Shared across every instance of this view and not set in the code shown here, so it
        /// starts empty.
        /// </summary>
        public static string btAddress = "";

        [JsonObject("JsonLog")]
        public class JsonLog
        {
            public string uid;
            public string address;
            public string device;
            public string sn;

            public static string NAME = "TEMP_LOG.txt";

            /// <summary>
            /// The getter and setter go through the static CheckColum, so every JsonLog instance
            /// reads and writes one shared array.
            /// </summary>
            public string[] Check
            {
                get { return CheckColum; }
                set { CheckColum = value; }
            }

            public JsonLog()
            {
                uid = "";
                sn = "";
                address = "";
                device = "";
            }
        };

        /// <summary>
        /// There are 50 slots, so valid indexes run from 0 to 49. INIT takes the last slot, and the
        /// named checks use only 0 to 32.
        /// </summary>
        public static string[] CheckColum = new string[50];
        private enum CHECKINDEX : int
        {
            A0 = 0,
            A1,
            A2,
            A3,
            A4,
            A5,
            A6,
            A7,
            B1,
            B2,
            B3,
            C1,
            C2,
            C3,
            C4,
            C5,
            C6,
            C7,
            C8,
            D1,
            D2,
            D3,
            D4,
            D5,
            D6,
            E1,
            E2,
            F1,
            G0,
            G1,
            G2A,
            G2B,
            G3,
            /// <summary>
            /// This is pinned to the last slot so that adding checks above it does not move it.
            /// </summary>
            INIT = 49,
        };

        private void nf() {
            Application.Current.MainPage.DisplayAlert("USB", "初期化が成功・終了しました。", "OK");
            // The alert is not awaited, so the log entry is written before the user dismisses the
            // dialog.
            TempLog((int)CHECKINDEX.A7, true);
        }

        private void ng() {
             Application.Current.MainPage.DisplayAlert("USB", "初期化がまだ終わっていません。", "OK");
             TempLog((int)CHECKINDEX.A7, false);
        }
    }
}

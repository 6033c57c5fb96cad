/*
 * Sets up the app at startup. The constructor stores the screen size in static fields and loads
 * the XAML. It then shows a loading page as the root page and starts location lookup and Bluetooth
 * setup. The static page fields are shared across the app, and the private navigation helpers read
 * them, so mainpage2 or mainpage must be assigned before those helpers run, or dereferencing
 * Content throws a NullReferenceException. The lifecycle and keyboard hooks only log or do
 * nothing.
 */
using torvemex.page.loading;
using torvemex.page.main;
using torvemex.page.login;
using torvemex.page.tutorial;
using torvemex.src.main.debug.factory.bt;
using torvemex.src.main.debug.factory.usb;
using Xamarin.Forms;

namespace torvemex
{
    public partial class App : Application
    {

        // 画面のX幅
        public static double ScreenWidth;

        // 画面のY幅
        public static double ScreenHeight;

        // ページ
        public static mainPage mainpage2;
        public static mainPage mainpage;
        public static loginPage loginpage;

        // チュートリアルページ
        public static tutorialPage tutorial;

        // 工場用デバッグ画面
        public static factoryPage factorypage;
        public static factoryBtPage factorypageBt;

        // ローディング
        public static LoadingPage loadingpage;

        /// <summary>
        /// The root page is set to LoadingPage before location and Bluetooth start, so the user
        /// sees something while those calls run.
        /// </summary>
        public App (int w, int h)
		{
            // スクリーン幅
            App.ScreenWidth = w;
            App.ScreenHeight = h;

			InitializeComponent();

			// 通常起動の初回時はローディング画面出す。
			MainPage = new LoadingPage();

            // 最新GPS情報へ更新
            this.InitGeoLocation();

            // Bluetooth
            this.InitBluetooth();

        }

        /// <summary>
        /// ログイン画面遷移
        /// </summary>
        private void longinPage()
        {
            // Navigation is queued onto the UI thread, so this helper can be called from a
            // background callback.
            Device.BeginInvokeOnMainThread( () =>
            {
                // Pushes through mainpage2, not mainpage. The login page is wrapped in a
                // NavigationPage so it gets its own navigation stack, and the continuation ignores
                // the task's result and any fault.
                App.mainpage2.Content.Navigation.PushModalAsync(new NavigationPage(new loginPage())).ContinueWith((e) =>
                {

                });
            });
        }

        private void TutorialPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Pushes the tutorial modally from mainpage's content, in the same way the login
                // helper uses mainpage2.
                App.mainpage.Content.Navigation.PushModalAsync(new NavigationPage(new tutorialPage())).ContinueWith((e) =>
                {

                });
            });
        }

        protected override void OnStart ()
		{
            // Do nothing
        }

		protected override void OnSleep ()
		{
            // Do nothing

        }

		protected override void OnResume ()
		{
            // Do nothing

        }

        /// <summary>
        /// キーボードが表示されたときの処理を記載する
        /// </summary>
        /// <param name="height"></param>
        public void showKeyBord(int height)
        {
            // do nothing...
            System.Diagnostics.Debug.WriteLine("App.Cs - showKeyBord");

        }
        /// <summary>
        /// キーボードが非表示になったときの処理を記載する
        /// </summary>
        /// <param name="height"></param>
        public void hiddenKeyBord(int height)
        {
            // Do nothing...
            System.Diagnostics.Debug.WriteLine("App.cS - hiddenKeyBord");
        }

        /// <summary>
        /// GPS位置情報
        /// </summary>
        public void InitGeoLocation()
        {
            var geocoder = Geocoder.Instance;
            geocoder.Initialize("YOUR_GOOGLE_MAPS_API_KEY");
            // When a position arrives, a reverse geocode is requested for it, and the handler
            // added for the geocode result discards the result.
            geocoder.OnReverceLocation += (latitude, longitude) =>
            {
                geocoder.ReverceGeocode(latitude, longitude);

                geocoder.OnReverceGeocode += (geoResult) =>
                {
                    // 処理不要
                };
            };
            // The location request starts only after the handler is attached, so a position
            // reported during or after the call still reaches it.
            geocoder.ReverceLocation();
        }

        /// <summary>
        /// Bluetooth初期化
        /// </summary>
        public void InitBluetooth()
        {
            Bluetooth.initialize();
        }
    }
}

/*
 * Main-page header that loads saved app settings, wires a settings button and a help button, and
 * shows a help overlay once on first launch. It reaches sibling views by name through Parent, so
 * it must sit inside layouts that provide "layout_MainPage" and "view_Center".
 */
using torvemex.page.setting;
using torvemex.src.main.views.overlay.help;
using Xamarin.Forms;
using torvemex.src.main.views.parts;
using System;
using System.Threading.Tasks;
using torvemex.page.setting.profile;

namespace torvemex.page.main
{
	public partial class mainHeader : ContentView
	{   
		// ----------------------------------------------
		// メンバ変数
		// ----------------------------------------------
		overlayHelp m_overlayHelp = null;           // ヘルプを表示するオーバーレイ
		settingPage m_settingPage = null;

		jsonApp m_jsonApp = new jsonApp();


		public mainHeader()
		{
			// アプリの情報を取ってくる
			m_jsonApp = (jsonApp)Json.buf2Json<jsonApp>(Storage.read(e_StoragePath.DOCUMENTS, jsonApp.NAME), null);

			// nullだった場合には生成する
			if (m_jsonApp == null) {
				// When reading yields no settings object, a fresh one is used so the first-boot
				// check below still runs.
				m_jsonApp = new jsonApp ();
			}

			InitializeComponent ();						// xamlの初期化
			onImageBtnInit ();							// ボタン関連の初期化

			// 最初のアプリ起動時はヘルプページを表示する
			Task.Run (async() => {
				// 1秒待つ
				await Task.Delay(1000);

				// FirstBoot true means the first launch is done; this code runs off the UI thread,
				// so drawing is posted to the main thread while the flag is saved from the
				// background thread.
				if (!m_jsonApp.FirstBoot) {
					Device.BeginInvokeOnMainThread (DrawHelp);                                  // 最初の起動時にはヘルプを表示する

					// jsonファイルを現在の情報に更新する
					m_jsonApp.FirstBoot = true;                                                 // 初期起動を完了にする
					Storage.write (Json.json2Buf (m_jsonApp), e_StoragePath.DOCUMENTS, jsonApp.NAME);
				}
			});
		}


		// -------------------------------  ボタン  --------------------------------
		/// <summary>
		/// ボタン関連を初期化する
		/// </summary>
		private void onImageBtnInit()
		{
			//---------------------------------------------
			// 設定ボタン
			//---------------------------------------------
			m_settingPage = new settingPage ();

			heade_btn_setteing.onImageBtn += async (object sender, EventArgs args, int tag) => {
				// IsShow blocks pushing the same settings page twice; it is set before any await,
				// so a second tap during navigation is ignored.
				if (m_settingPage.IsShow == false)
				{
					m_settingPage.IsShow = true;

					// 写真選択していたら、写真選択やめる
					mainCenter tMainPage = (mainCenter)((AbsoluteLayout)Parent).FindByName ("view_Center");
					// Parent must be an AbsoluteLayout holding a mainCenter named view_Center,
					// otherwise the cast or the call throws.
					tMainPage.PhotoTransferCancel (false);

					// リロードする
					settingProfile tPage = (settingProfile)m_settingPage.FindByName ("class_settingCenter");
					// The same settingPage instance is reused on every open, so its profile view
					// is reloaded before each display.
					tPage.Reload ();


					await Content.Navigation.PushModalAsync (new NavigationPage (m_settingPage));
				}
			};


			//---------------------------------------------
			// ヘルプボタン
			//---------------------------------------------
			heade_btn_help.onImageBtn += (sender, args, tag) => 
			{
				DrawHelp ();
			};
		}

		/// <summary>
		/// ヘルプを表示する
		/// </summary>
		private void DrawHelp()
		{
			m_overlayHelp = new overlayHelp ();
			// With All flags the bounds are proportional, so (0,0,1,1) stretches the overlay over
			// the whole main layout.
			AbsoluteLayout.SetLayoutFlags (m_overlayHelp, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (m_overlayHelp,new Rectangle(0,0,1,1));
			// Starting transparent lets the 500 ms cubic fade below run from 0 to 1.
			m_overlayHelp.Opacity = 0;
			Parent.FindByName<AbsoluteLayout> ("layout_MainPage").Children.Add (m_overlayHelp);
			m_overlayHelp.FadeTo (1, 500, Easing.CubicIn);

			m_overlayHelp.onClose += () =>
			{
				Parent.FindByName<AbsoluteLayout> ("layout_MainPage").Children.Remove (m_overlayHelp);
			};
		}


		public static long getNowUnixTime()
		{
			DateTime utc0 = new System.DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);
			// Whole seconds since the Unix epoch in UTC; the cast truncates, so 2.9 s after the
			// epoch gives 2.
			return (long)DateTime.UtcNow.Subtract(utc0).TotalSeconds;
		}
	}
}

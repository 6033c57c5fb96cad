/*
 * Picks which screen to show next and pushes it as a modal page, wrapped in a NavigationPage, onto
 * the given page's navigation stack. Init must run first, because the pushes reuse the main and
 * tutorial instances it stores in the static fields. NextPage reads the stored app and Bluetooth
 * JSON to choose a screen: the terms page until the contract is accepted, then the tutorial until
 * a device name is saved, and otherwise the main page. Each push is sent to the UI thread.
 */
using System;

using Xamarin.Forms;

using torvemex.page.loading;
using torvemex.page.tutorial;
using torvemex.page.main;
using torvemex.page.login;

namespace torvemex.page
{
	public class PageManeger
	{
		public static mainPage mainpage;
		public static tutorialPage tutorialpage;
		public static loginPage loginpage;
		public static TermsOfService termsPage;

		/** 初期化処理 */
		public static void Init ()
		{
			mainpage = new mainPage();
			loginpage = new loginPage ();
			tutorialpage = new tutorialPage ();
		}

		/**  
		 * 次画面のページに移行する処理 
		 * @param main   メインページに移行する場合はtrue
		 */
		public static bool NextPage (ContentPage page, bool main=false)
		{
			// Passing main as true skips both stored-settings checks.
			if (main) {
				/** MainPageへ移行 */
				MainPage( page );
			} else {
				/** 利用規約チェック */
				var jApp = (jsonApp)Json.buf2Json<jsonApp>(Storage.read(e_StoragePath.DOCUMENTS, jsonApp.NAME), null);
				// A missing or unparsable app file is handled the same as a contract that has not
				// been accepted.
				if( jApp == null ){
					/** 利用規約未登録のため、規約画面を表示する */
					TermsPage( page );
					return false;
				}else{
					if (!jApp.Contract ) {
						TermsPage (page);
						return false;
					}
				}

				var jbt = (jsonBluetooth)Json.buf2Json<jsonBluetooth>(Storage.read(e_StoragePath.DOCUMENTS, jsonBluetooth.NAME), null);
				if (jbt == null) {
					TutorialPage (page);
					return false;
				} else {
					// A saved device with an empty name counts as unregistered.
					if (jbt.Name.Equals ("")) {
						TutorialPage (page);
						return false;
					}
				}

				/** MainPageへ移行 */
				MainPage( page );
			}
			// True means the main page was requested. MainPage may still push nothing if the page
			// is already open.
			return true;
		}

		/** ページから戻る処理 */
		public static void RemovePage (ContentPage page)
		{
			page.Navigation.PopModalAsync (true);
		}

		/** メインページに移行処理 */
		public static void MainPage (ContentPage page)
		{
			// IsShow is set before the push is queued, so repeated calls push the shared main page
			// only once.
			if (!mainpage.IsShow) {
				/** メインページを開いていなければ */
				mainpage.IsShow = true;

				Device.BeginInvokeOnMainThread (() => page.Content.Navigation.PushModalAsync (new NavigationPage(mainpage), true)
					.ContinueWith (arg => {
					}));
			}
		}

		/** ログインページに移行処理 */
		public static void LonginPage (ContentPage page)
		{
			// Unlike the other helpers, this one checks page for null and creates a fresh login
			// page on each call.
			if (page == null) throw new ArgumentNullException ("page");

			Device.BeginInvokeOnMainThread (() => page.Content.Navigation.PushModalAsync (new NavigationPage(new loginPage ()), true)
				.ContinueWith (arg => {
				}));
		}
		private static void TutorialPage (ContentPage page)
		{
			Device.BeginInvokeOnMainThread (() => page.Content.Navigation.PushModalAsync (new NavigationPage(tutorialpage), true)
				.ContinueWith (arg => {
				}));
		}

		private static void TermsPage (ContentPage page)
		{
			// The terms page is rebuilt on each call, while the tutorial page is the shared
			// instance made in Init.
			termsPage = new TermsOfService (TermsOfService.TYPE_LOADING);
			Device.BeginInvokeOnMainThread (() => page.Content.Navigation.PushModalAsync (new NavigationPage(termsPage), true)
				.ContinueWith (arg => {
				}));
		}
	}
}

/*
 * Builds an account-creation request from email, password and user name entries and posts it as a
 * multipart form through TorvemexCloud. CreateAccount registers this view as the cloud delegate
 * before posting, so the cloud's results arrive through the callbacks below. A success result is
 * forwarded to the OnSucess event. Already-registered, failure and communication-error results
 * show an alert and then hide indicatorLayout. The focus handlers slide the topmost modal page up
 * and back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using System.Net.Http;

namespace torvemex.page.login
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class loginAccountCreate : ContentView,TorvemexCloudDelegate
	{
		public delegate void onSucess();
		public event onSucess OnSucess;

		// 登録成功
		void TorvemexCloudDelegate.OnSucess(JsonResponceUser json, string request){
			// The null-conditional call makes a success result with no subscriber do nothing.
			OnSucess?.Invoke();
		}

		private string m_email = "";
		private string m_pw = "";
		private string m_username = "";

		public loginAccountCreate ()
		{
			InitializeComponent ();
		}

		void onFocused(object sender,EventArgs e){
			// This assumes at least one modal page is open, because an empty stack would give an
			// index of -1.
			int top = Application.Current.MainPage.Navigation.ModalStack.Count - 1;
			// The page moves up by a fifth of this view's height over 250 ms, so a height of 500
			// moves it to -100.
			Application.Current.MainPage.Navigation.ModalStack [top].TranslateTo (0, -this.Bounds.Height/5, 250, Easing.Linear);
		}
		void onUnFocused(object sender,EventArgs e){
			int top = Application.Current.MainPage.Navigation.ModalStack.Count - 1;
			Application.Current.MainPage.Navigation.ModalStack [top].TranslateTo (0, 0, 250, Easing.Linear);
		}
		/// <summary>
		/// The Completed handlers cache the entry text in fields, but onCreateAccount reads the
		/// entries' current text directly.
		/// </summary>
		void onEmailCompted(object sender, EventArgs e){
			var entry = (Entry)sender;
			m_email = entry.Text;
		}
		void onPWCompted(object sender, EventArgs e){
			var entry = (Entry)sender;
			m_pw = entry.Text;
		}
		void onUserNameCompted(object sender, EventArgs e){
			var entry = (Entry)sender;
			m_username = entry.Text;
		}

		void onCreateAccount(object sender, EventArgs args){
			CreateAccount (EntryEmail.Text, EntryPW.Text, EntryUserName.Text);
		}

		void CreateAccount(string email, string pw ,string username){
			// The delegate must be registered before posting, or the results would not reach this
			// instance.
			TorvemexCloud.Delegate (this);
			var content = new MultipartFormDataContent();
			content.Add(new StringContent(TorvemexCloud.REQUEST_CREATEACCOUNT), "request");
			// A null entry text is sent as an empty string, since StringContent does not accept
			// null.
			content.Add(new StringContent(username ?? ""), "username");
			content.Add(new StringContent(email ?? ""),"email");
			content.Add(new StringContent(pw ?? ""),"password");

			// The post runs on the thread pool and is not awaited, so its outcome reaches this
			// view only through the delegate callbacks.
			var task = Task.Run(async () => {
				await TorvemexCloud.TorvemexCloudPost<JsonResponceUser>(content,TorvemexCloud.REQUEST_CREATEACCOUNT,"");
			});
		}

		//
		// 登録済み
		// 
		public void OnAlready(string request){
			Device.BeginInvokeOnMainThread (() => {
				// The continuation is scheduled on the main-thread context captured here, so
				// indicatorLayout is changed on the UI thread after the alert closes.
				Application.Current.MainPage.DisplayAlert("アカウント登録済み","メールアドレスを確認してください。","OK").ContinueWith(arg=>{
					indicatorLayout.IsVisible = false;

				}, TaskScheduler.FromCurrentSynchronizationContext());
			});
		}

		// 
		// アカウント情報失敗
		// 
		public void OnFailure(string request){
			Device.BeginInvokeOnMainThread (() => {
				Application.Current.MainPage.DisplayAlert("アカウント登録失敗しました","メールアドレス、パスワードを確認してください。","OK").ContinueWith(arg=>{
					indicatorLayout.IsVisible = false;
				}, TaskScheduler.FromCurrentSynchronizationContext());
			});
		}

		// 
		// 通信エラー
		// 
		public void OnError(string request){
			Device.BeginInvokeOnMainThread (() => {
				Application.Current.MainPage.DisplayAlert("通信失敗しました","","OK").ContinueWith(arg=>{
					indicatorLayout.IsVisible = false;
				}, TaskScheduler.FromCurrentSynchronizationContext());
			});	
		}

		/// <summary>
		/// These members exist to satisfy TorvemexCloudDelegate and do nothing on this screen.
		/// </summary>
		public void OnError<T>(T json) where T : class{
		}
		void TorvemexCloudDelegate.OnSucess<T>(string url, T json){
		}
		public void OnSucessFile(string url, byte[] file){
		}
	}
}

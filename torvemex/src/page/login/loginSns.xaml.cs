/*
 * Runs Facebook and Twitter sign-in for an embedded view, then sends the resulting account to the
 * cloud server and reports the outcome through the OnLogin and OnFailed events. loginFB and
 * loginTW each build their platform login helper once, wire its events, and start the login on a
 * background task. A successful platform login reads the stored account record and hands it to
 * LoginSnsAccount. That method shows a dimmed busy overlay, registers this view for cloud
 * callbacks and sends the sign-in request. The outcome then arrives through the interface
 * callbacks further down, which show an alert and raise one of the two events.
 */
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using torvemex.page.login;
using torvemex.page.main.view;
using torvemex.page.setting;

namespace torvemex.page.login
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class loginSns : ContentView, TorvemexCloudDelegate
	{
/// <summary>
/// Raised after the server confirms the sign-in and the user record has been stored.
/// </summary>
public delegate void onLogin();
public event onLogin OnLogin;

public delegate void onFailed();
public event onFailed OnFailed;

		/// <summary>
		/// Built before InitializeComponent and attached to the layout only while a server request
		/// is running.
		/// </summary>
		AbsoluteLayout indicatorLayout;
		ActivityIndicator indicator;


		/// <summary>
		/// Each helper is created on the first call and reused afterwards, so its handlers are
		/// attached only once.
		/// </summary>
		private snsFBLogin m_loginFBView;
		private snsTWLogin m_loginTWView;

		public loginSns()
		{
			// Color.FromRgba with integer parts gives an alpha of 136/255, about 53 percent black.
			indicatorLayout = new AbsoluteLayout { BackgroundColor = Color.FromRgba( 0, 0, 0, 136 ), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
			indicator = new ActivityIndicator { Color = Color.White, IsRunning = true, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };


			InitializeComponent();

			indicatorInit();
		}

		void indicatorInit()
		{
			// With proportional flags, 0.5,0.5,1,1 centres the overlay and makes it fill its
			// parent, while the indicator gets half the width and half the height.
			AbsoluteLayout.SetLayoutFlags( indicatorLayout, AbsoluteLayoutFlags.All );
			AbsoluteLayout.SetLayoutBounds( indicatorLayout, new Rectangle( 0.5, 0.5, 1, 1 ) );

			AbsoluteLayout.SetLayoutFlags( indicator, AbsoluteLayoutFlags.All );
			AbsoluteLayout.SetLayoutBounds( indicator, new Rectangle( 0.5, 0.5, 0.5, 0.5 ) );
			indicatorLayout.Children.Add( indicator );

			// The tap handler is empty, so a tap on the overlay runs no action.
			TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
			gestureRecognizer.Tapped += ( s, e ) =>
			{
			};
			indicatorLayout.GestureRecognizers.Add( gestureRecognizer );
		}

		public void loginFB( AbsoluteLayout layoutParent )
		{
			Task.Run( async () => {
				// The first call's layoutParent is kept by the helper, and later calls reuse that
				// helper even when they pass a different layout.
				if( m_loginFBView == null ){
					m_loginFBView = new snsFBLogin( layoutParent );
					m_loginFBView.fbLogin += () => {
					};
					m_loginFBView.fbLogined += () => {
						// A successful login and an already-logged-in state both read the account
						// record saved under the Facebook key and send the same request.
						jsonSNS json = (jsonSNS) Json.buf2Json<jsonSNS>( Storage.read( e_StoragePath.DOCUMENTS, jsonSNS.Facebook ) );
						LoginSnsAccount( jsonSNS.Facebook, json.ID, json.Name, json.Accesstoken, json.Icon ); 
					};
					m_loginFBView.fbSuccesed += () => {
						jsonSNS json = (jsonSNS) Json.buf2Json<jsonSNS>( Storage.read( e_StoragePath.DOCUMENTS, jsonSNS.Facebook ) );
						LoginSnsAccount( jsonSNS.Facebook, json.ID, json.Name, json.Accesstoken, json.Icon );
					};
					// OnFailed is raised only after the alert is dismissed, because the
					// continuation runs on the UI context.
					m_loginFBView.fbFailed += () => {
						Device.BeginInvokeOnMainThread( () => {
							Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "FaceBook", "ログイン失敗", "OK" ).ContinueWith(
								( arg2 ) => {
									OnFailed();
								}, TaskScheduler.FromCurrentSynchronizationContext()
							);
						} );
					};
					m_loginFBView.fbCancel += () => {
								OnFailed();
					};
					m_loginFBView.fbProfile += ( name, id, iconurl, icon ) => {
					};
				}
				await m_loginFBView.LogIn();
			} );
		}

		public void loginTW( AbsoluteLayout layoutParent )
		{
			Task.Run( async () => {
				if( m_loginTWView == null ){
					m_loginTWView = new snsTWLogin( layoutParent );
					m_loginTWView.twLogin += () => {
					};
					m_loginTWView.twLogined += () => {
						jsonSNS json = (jsonSNS) Json.buf2Json<jsonSNS>( Storage.read( e_StoragePath.DOCUMENTS, jsonSNS.Twitter ) );
						LoginSnsAccount( jsonSNS.Twitter, json.ID, json.Name, json.Accesstoken, json.Icon ); 
					};
					m_loginTWView.twSuccess += ( token ) => {
						jsonSNS json = (jsonSNS) Json.buf2Json<jsonSNS>( Storage.read( e_StoragePath.DOCUMENTS, jsonSNS.Twitter ) );
						LoginSnsAccount( jsonSNS.Twitter, json.ID, json.Name, json.Accesstoken, json.Icon );
					};
					m_loginTWView.twFailed += () => {
						Device.BeginInvokeOnMainThread( () => {
							Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "Twitter", "ログイン失敗", "OK" );
						} );
						OnFailed();
					};
					// Only shows a prompt and raises no event, so the flow waits for the PIN step
					// to finish.
					m_loginTWView.twPincode += () => {
						Device.BeginInvokeOnMainThread( () => {
							Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "連携確認", "PINコードを入力してくだい。", "確認" );
						} );
					};
					m_loginTWView.twPincodeFailed += () => {
						Device.BeginInvokeOnMainThread( () => {
							Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "Twitter", "PINコード　エラー", "OK" );
						} );
						// Unlike the Facebook path, this raises OnFailed right away without
						// waiting for the alert to close.
						OnFailed();
					};
					m_loginTWView.twCancel += () => {
						OnFailed();
					};
				}
				await m_loginTWView.LogIn();
			} );
		}
		void LoginSnsAccount( string type, string id, string name, string token, byte[] icon )
		{
			// Adding the child has to happen on the main thread, because this method is called
			// from the helpers' background events.
			Device.BeginInvokeOnMainThread( () => {
				layout.Children.Add( indicatorLayout );
			} );

			// The 100 ms delay gives the overlay time to be posted before the request starts, and
			// the delegate is set before the call so that the callbacks come back to this view.
			Task.Run( async () => {
				await Task.Delay( 100 );
				TorvemexCloud.Delegate( this );
				await TorvemexCloud.TorvemexCloudGet<jsonUser>(
					"&snstype=" + System.Net.WebUtility.UrlEncode( type )
					+ "&token=" + System.Net.WebUtility.UrlEncode( token )
					+ "&snsid=" + System.Net.WebUtility.UrlEncode( id )
					+ "&username=" + System.Net.WebUtility.UrlEncode( name )
				, TorvemexCloud.REQUEST_SNSLOGIN );
				// The icon is written after the request finishes, whatever its outcome.
				Storage.write( icon, e_StoragePath.DOCUMENTS, jsonUser.ICON );
			} );
		}

		/***********************************************************************/


		public void OnSucess( JsonResponceUser json, string request )
		{
			Device.BeginInvokeOnMainThread( () => {
				Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "ログイン成功", "", "OK" ).ContinueWith(
					( arg ) => {
						
						// Requires the parent to be an AbsoluteLayout, and removes its last child;
						// with three children, index 2 is removed.
						AbsoluteLayout layoutParent = (AbsoluteLayout) Parent;
						settingViewMG.removeOverlay( layoutParent, layoutParent.Children.Count - 1 );


						JsonResponceUser data = json;
						// Only the user id and name from the response are kept as the stored user
						// record.
						Storage.write( Json.json2Buf( new jsonUser { UserId = data.data.userid, UserName = data.data.username } ), e_StoragePath.DOCUMENTS, jsonUser.NAME );

						OnLogin();
					}, TaskScheduler.FromCurrentSynchronizationContext()
				);
			} );
		}
		/// <summary>
		/// Handles a server reply that the account is already in use, shown to the user as a failed
		/// login.
		/// </summary>
		public void OnAlready( string request )
		{
			Device.BeginInvokeOnMainThread( () => {
				Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "ログイン失敗", "", "OK" ).ContinueWith(
					( arg ) => {
						OnFailed();
					}, TaskScheduler.FromCurrentSynchronizationContext()
				);
			} );
		}
		/// <summary>
		/// The message asks the user to check an email address and password, although this path
		/// signs in with an SNS account.
		/// </summary>
		public void OnFailure( string request )
		{
			Device.BeginInvokeOnMainThread( () => {
				Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "ログイン失敗", "メールアドレス、パスワードを確認してください。", "OK" ).ContinueWith(
					( arg ) => {
						OnFailed();
					}, TaskScheduler.FromCurrentSynchronizationContext()
				);
			} );
		}
		public void OnError( string request )
		{
			Device.BeginInvokeOnMainThread( () => {
				Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "通信失敗しました", "", "OK" ).ContinueWith(
					( arg ) => {
						OnFailed();
					}, TaskScheduler.FromCurrentSynchronizationContext()
				);
			} );
		}
		/***********************************************************************/
		public void OnSucess<T>( T json ) where T : class
		{
		}

		/// <summary>
		/// These generic callbacks do nothing and exist only to satisfy the delegate interface.
		/// </summary>
		public void OnError<T>( T json ) where T : class
		{
		}

		public void OnSucess<T>( string url, T json ) where T : class
		{
		}

		public void OnSucessFile( string url, byte[] file )
		{
		}
	}
}

/*
 * Signs a user in to Facebook through the embedded web view, reads their profile and can post text
 * to their feed. The constructor loads any saved profile from document storage, and a stored token
 * makes LogIn raise fbLogined at once. Otherwise LogIn loads the OAuth dialog into loginView and
 * adds this view, almost invisible, to the parent layout with a dimming indicator on top. From
 * then on the web view's navigation events drive the flow through navigateAction. A redirect that
 * carries an access token starts a background profile fetch, which saves the profile and then
 * raises fbProfile and fbSuccesed.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace torvemex.page.main.view
{
    /// <summary>
    /// FB を使用したサービスへのログイン.
    /// </summary>
    public partial class snsFBLogin : ContentView
	{
		#region Constants

        // FacebookApp ID
        private const string AppId = "YOUR_FACEBOOK_APP_ID";
        private const string AppSecret = "YOUR_FACEBOOK_APP_SECRET";
        /// <summary>
        /// Read once when the type is initialized, with the public Graph endpoint as the fallback;
        /// request paths are appended directly, so the value must end with a slash.
        /// </summary>
        private static readonly string GraphUrl = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL") ?? "https://graph.facebook.com/";
		#endregion

		/// <summary>
		/// Token used by the Graph calls, taken either from the saved profile in init or from the
		/// redirect fragment in navigateAction.
		/// </summary>
		private String m_token;
		/// <summary>
		/// Profile record: replaced by the saved copy in init, filled by getMeProfile and returned
		/// by AccountParams.
		/// </summary>
		private jsonSNS m_jsonFB;

		/// <summary>
		/// wbWebView のログイン処理のみに使う. 
		/// </summary>
		private bool isFbLogined
		{
			// True once a token is known; LogIn reads it to skip the dialog, and navigateAction
			// reads it so that one redirect starts only one profile fetch.
			get;
			set;
		}

		/// <summary>
		/// FBログイン開始時のハンドル.
		/// </summary>
		public event fbLogin fbLogin;
		public event fbSuccesded fbSuccesed;
		public event fbFailed fbFailed;
		public event fbLogined fbLogined;
		public event fbCancel fbCancel;
		public event fbPostSuccess fbPostSuccess;
		public event fbPostError fbPostError;
		public event fbProfile fbProfile;

		/// <summary>
		/// Layout supplied to the constructor; this view and indicatorLayout are added to and
		/// removed from its children.
		/// </summary>
		private AbsoluteLayout parent;
        private AbsoluteLayout indicatorLayout;
        private ActivityIndicator indicator;

		public snsFBLogin(AbsoluteLayout view)
		{
			m_jsonFB = new jsonSNS();

            // Alpha 136 out of 255 dims whatever lies beneath the overlay by roughly half.
            indicatorLayout = new AbsoluteLayout()
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 136),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            indicator = new ActivityIndicator()
            {
                Color = Color.White,
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

			// InitializeComponent creates loginView and back, which the handlers below and LogIn
			// attach to.
			InitializeComponent();

            parent = view;
			init();
            indicatorInit();
            		
			// Both events pass the URL to navigateAction, so each page is handled twice; the
			// isFbLogined check there keeps the redirect from starting a second fetch.
			loginView.Navigating += OnNavigating;
			loginView.Navigated += OnNavigated;
		}

        // プロファイルファイルの確認. 
        private void init()
        {
            // A null buffer means no saved profile, and the view starts signed out.
            var buffer = Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Facebook);

            if (buffer != null)
            {
                m_jsonFB = (jsonSNS)Json.buf2Json<jsonSNS>(buffer);

                // An access token equal to a single space counts as signed out; any other value
                // restores the token.
                if (m_jsonFB.Accesstoken != " ")
                {
                    m_token = m_jsonFB.Accesstoken;
                    isFbLogined = true;
                }
                else
                    isFbLogined = false;
            }
            else
                isFbLogined = false;
        }

        /// <summary>
        /// indicator の解像度.
        /// </summary>
        private void indicatorInit()
        {
            // With AbsoluteLayoutFlags.All the bounds are proportional: (0.5, 0.5, 1, 1) centres
            // the overlay and fills the parent, and the spinner gets half the width and half the
            // height, centred.
            AbsoluteLayout.SetLayoutFlags(indicatorLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(indicatorLayout, new Rectangle(0.5, 0.5, 1, 1));

            AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.5, 0.5, 0.5));
            indicatorLayout.Children.Add(indicator);

            var indicatorRecognizer = new TapGestureRecognizer();
            indicatorRecognizer.Tapped += (s, e) => { return; };
            indicatorLayout.GestureRecognizers.Add(indicatorRecognizer);
        }

		/// <summary>
		/// FB アプリ・WEB Api で入力してログインをする.
		/// </summary>
		/// <returns>Task. </returns>
        public async System.Threading.Tasks.Task LogIn()
        {
            // The whole body runs on a worker thread, so fbLogined and fbFailed are raised from
            // that thread, and the changes to the views are marshalled to the main thread.
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    if (isFbLogined == true)
                    {
                        fbLogined();
                    }
                    else
                    {
                        string url;
                        // The redirect fragment carries access_token because the token response
                        // type is requested. The email scope matches the field getMeProfile reads,
                        // and publish_actions goes with PostFeidText.
                        url = string.Format(
                        "https://m.facebook.com/v2.8/dialog/oauth?client_id={0}&redirect_uri={1}&response_type=code,token&scope=email,publish_actions",
                        AppId,
                        System.Net.WebUtility.UrlEncode("http://www.facebook.com/connect/login_success.html")
                    );
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            loginView.Source = url;

                            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);
                            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0.5, 0.5, 1, 1));

                            // The view stays in the tree at 1% size and opacity while the dialog
                            // loads, under the indicator added next; viewVisible animates it to
                            // full size.
                            this.Opacity = 0.01;
                            this.Scale = 0.01;

                            var back_gesture = new TapGestureRecognizer();
                            // Tapping back hides the view and raises fbCancel.
                            back_gesture.Tapped += (s, e) =>
                            {
                                viewUnVisible();
                                fbCancel();
                            };
                            back.GestureRecognizers.Add(back_gesture);

                            parent.Children.Add(this);
                            parent.Children.Add(indicatorLayout);
                        });

                    }
                }
                catch (Exception)
                {
                    // Any exception in the worker, including one from a fbLogined handler, is
                    // reported as fbFailed.
                    fbFailed();
                }
            });
        }

		public void LogOut()
		{
			Storage.delete(e_StoragePath.DOCUMENTS, jsonSNS.Facebook);
			// init re-reads storage and clears isFbLogined when it finds no saved profile, so the
			// next LogIn shows the dialog.
			init();
		}

		public jsonSNS AccountParams()
		{
			// Returns the record loaded in init or filled by the last profile fetch.
			return m_jsonFB;
		}


		/// <summary>
		/// webview 用のイベント用メソッド.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
			navigateAction(e.Url);
		}
        /// <summary>
        /// webview 用のイベント用メソッド.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			navigateAction(e.Url);
		}

		private void navigateAction(string url)
		{
			// The substring checks are tried in order. The dialog and login pages make the view
			// visible, and only the login page raises fbLogin.
			if (url.Contains("m.facebook.com/dialog"))
			{
				viewVisible();
			}
			else if (url.Contains("login.php"))
			{
				viewVisible();
				fbLogin();
			}

			else if (url.Contains("login_success.html"))
			{
				Uri res = new Uri(url);

				// Example: with the fragment "#access_token=abc&expires_in=60", splitting on '&'
				// gives "#access_token=abc" and splitting that on '=' gives "abc". The token must
				// be the first fragment parameter.
				if (!string.IsNullOrEmpty(res.Fragment) && res.Fragment.Contains("#access_token"))
				{
					//  アクセストークンを取り出す
					m_token = res.Fragment.Split(new char[] { '&' })[0].Split(new char[] { '=' })[1];

					if (isFbLogined == false)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							// The overlay covers the screen during the fetch, and viewUnVisible
							// below hides the web view.
							parent.Children.Add(indicatorLayout);
						});    
						// The profile fetch runs off the UI thread, so every change to parent's
						// children is posted back to the main thread; fbSuccesed is raised only
						// after getMeProfile completes. If it fails, the indicator is removed,
						// the sign-in is undone and fbFailed is raised.
						Func<System.Threading.Tasks.Task> fbGet = async () =>
						{
							try
							{
								await getMeProfile();
							}
							catch (Exception)
							{
								isFbLogined = false;
								Device.BeginInvokeOnMainThread(() =>
								{
									parent.Children.Remove(indicatorLayout);
								});
								fbFailed();
								return;
							}
							Device.BeginInvokeOnMainThread(() =>
							{
								parent.Children.Remove(this);
							});
							fbSuccesed();

							Device.BeginInvokeOnMainThread(() =>
							{
								parent.Children.Remove(indicatorLayout);
							});
						};
						// The task is not awaited, so navigateAction returns at once and
						// isFbLogined is set to true before the fetch ends; the catch above sets
						// it back on failure.
						System.Threading.Tasks.Task.Run(fbGet);
						viewUnVisible();
					}
					isFbLogined = true;
				}
			}
		}

		/// <summary>
		/// 本ビューを可視化.
		/// </summary>
		private void viewVisible()
		{
            // The scale and fade animations are not awaited, so both run together over 500 ms;
            // removing the overlay lets the user work with the page.
            this.ScaleTo(1, 500 , Easing.CubicIn);
            this.FadeTo(1, 500 , Easing.CubicIn);

			Device.BeginInvokeOnMainThread(() =>
			{
				parent.Children.Remove(indicatorLayout);
			});
		}
		/// <summary>
		/// 本ビューを不可視化.
		/// </summary>
		private void viewUnVisible()
		{          
            this.ScaleTo(0, 500, Easing.CubicIn);
            // The continuation runs after the fade finishes, off the main thread, so the removal
            // is posted back to the main thread.
            this.FadeTo(0,500, Easing.CubicIn).ContinueWith(arg =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    parent.Children.Remove(this);
                });
            });
		}

		/// <summary>
		/// FB からプロフィール情報を取得. 
		/// </summary>
		/// <returns></returns>
		private async System.Threading.Tasks.Task getMeProfile()
		{
			// Two Graph requests: the id, email and name fields, then the 200 by 200 picture bytes
			// fetched by id. IconUrl records the 400 by 400 address instead.
			HttpClient client = new HttpClient();

			// EnsureSuccessStatusCode throws on a non-success status, and the caller's catch turns
			// that into fbFailed.
			string strResponse = await (await client.GetAsync(
							string.Format(GraphUrl + "me?access_token={0}&fields=id,email,name", m_token),
							HttpCompletionOption.ResponseContentRead)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();

			JContainer jobj = (JContainer)JsonConvert.DeserializeObject(strResponse);

			byte[] stream = await client.GetByteArrayAsync(
				string.Format(GraphUrl + "{0}/picture?width=200&height=200", jobj["id"]));

			string userName = (string)jobj["name"];
			string userID = (string)jobj["id"];
			string userEmail = (string)jobj["email"];
			string userPhotoUrl = string.Format("https://graph.facebook.com/{0}/picture?width=400&height=400", jobj["id"]);

			m_jsonFB.Name = userName;
			m_jsonFB.ID = userID;
			m_jsonFB.IconUrl = userPhotoUrl;
			m_jsonFB.Icon = stream;
			m_jsonFB.Email = userEmail;
			m_jsonFB.Accesstoken = m_token;

			// The profile is saved, token included, before fbProfile is raised, so init in a later
			// instance starts signed in.
			Storage.write(Json.json2Buf(m_jsonFB), e_StoragePath.DOCUMENTS, jsonSNS.Facebook);

			fbProfile(userName, userID, m_jsonFB.IconUrl, stream);
		}

		/// <summary>
		/// テキストの投稿.
		/// </summary>
		/// <param name="mes"></param>
		/// <returns></returns>
		public async System.Threading.Tasks.Task PostFeidText(String mes)
		{

			try
			{
				HttpClient client = new HttpClient();

				var postValues = new System.Collections.Generic.Dictionary<string, string>();
				postValues.Add("message", mes);
				postValues.Add("name", "torvemex");
				postValues.Add("caption", "torvemex");
				postValues.Add("description", "apple");
				// Privacy is sent as a JSON string that limits the post to friends.
				postValues.Add("privacy", "{\"value\":\"ALL_FRIENDS\"}");

				FormUrlEncodedContent postContent = new FormUrlEncodedContent(postValues);

				// A non-success status or any network error ends in fbPostError; otherwise the
				// body is parsed and fbPostSuccess is raised.
				string strResponse = await (await client.PostAsync(
								string.Format(GraphUrl + "me/feed?access_token={0}", m_token),
								postContent)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
				
				var jresult = JsonConvert.DeserializeObject(strResponse);
				fbPostSuccess();
			}
			catch (Exception)
			{
				fbPostError();
			}
		}
	}
}

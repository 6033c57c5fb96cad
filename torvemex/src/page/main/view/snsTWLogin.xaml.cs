/*
 * Runs a PIN-based OAuth sign-in as an overlay added to the parent layout. The constructor reads
 * any saved profile to decide whether the user is already signed in. LogIn then either raises
 * twLogined at once, or starts an authorization session, points the embedded web view at its URL
 * and shows the overlay. Completing the PIN entry exchanges the PIN for tokens through that same
 * session. Results are saved to storage and reported through events. LogOut deletes the saved
 * profile and reloads the state.
 */
using System;
using Xamarin.Forms;
using CoreTweet;

namespace torvemex.page.main.view
{
    /// <summary>
    /// TW を使用したサービスへのログイン (PIN による OAuth).
    /// </summary>
    public partial class snsTWLogin : ContentView
    {
        #region Constants

        // Twitter Consumer Key
        private const string ConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
        private const string ConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
        #endregion

        /// <summary>
        /// Starts empty so that a first sign-in has an object to fill before it is written out.
        /// </summary>
        private jsonSNS m_jsonTW;
        /// <summary>
        /// Set by LogIn and used by onPinCompleted. If the PIN is completed before LogIn creates
        /// it, the call on it throws and is reported as twPincodeFailed.
        /// </summary>
        private OAuth.OAuthSession m_session;
        private bool isTwLogined;

        public event twLogin twLogin;
        public event twLogined twLogined;
        public event twSucceeded twSuccess;
        public event twFailed twFailed;
        public event twPincode twPincode;
        public event twPincodeFailed twPincodeFailed;
        public event twCancel twCancel;

        private AbsoluteLayout parent;

        public snsTWLogin(AbsoluteLayout view)
        {
            m_jsonTW = new jsonSNS();

            InitializeComponent();

            parent = view;
            init();

            var back_gesture = new TapGestureRecognizer();
            back_gesture.Tapped += (s, e) =>
            {
                viewUnVisible();
                twCancel();
            };
            back.GestureRecognizers.Add(back_gesture);
        }

        // プロファイルファイルの確認.
        private void init()
        {
            var buffer = Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Twitter);

            if (buffer != null)
            {
                m_jsonTW = (jsonSNS)Json.buf2Json<jsonSNS>(buffer);
                // A saved profile counts as signed in unless its access token is a single space.
                isTwLogined = m_jsonTW.Accesstoken != " ";
            }
            else
                isTwLogined = false;
        }

        /// <summary>
        /// 認証ページを表示し、PIN の入力を待つ.
        /// </summary>
        public async System.Threading.Tasks.Task LogIn()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    if (isTwLogined == true)
                    {
                        twLogined();
                    }
                    else
                    {
                        m_session = OAuth.Authorize(ConsumerKey, ConsumerSecret);
                        loginView.Source = m_session.AuthorizeUri.AbsoluteUri;

                        // Proportional bounds centred at (0.5, 0.5) with width and height 1 make
                        // the overlay fill the whole parent.
                        AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);
                        AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0.5, 0.5, 1, 1));

                        // This block runs on a worker thread, so the parent's children are changed
                        // on the UI thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            parent.Children.Add(this);
                        });
                        twLogin();
                        twPincode();
                    }
                }
                catch (Exception)
                {
                    // Any failure in this block, including authorization, is reported only as
                    // twFailed.
                    twFailed();
                }
            });
        }

        public void LogOut()
        {
            Storage.delete(e_StoragePath.DOCUMENTS, jsonSNS.Twitter);
            // With the file gone, reloading sets isTwLogined to false, so the next LogIn
            // authorizes again.
            init();
        }

        /// <summary>
        /// PIN 入力完了: アクセストークンを取得して保存.
        /// </summary>
        private void onPinCompleted(object sender, EventArgs e)
        {
            var pin = pinEntry.Text;
            Tokens tokens;
            try
            {
                tokens = m_session.GetTokens(pin);
            }
            catch (Exception)
            {
                viewUnVisible();
                twPincodeFailed();
                return;
            }

            m_jsonTW.Accesstoken = tokens.AccessToken;
            m_jsonTW.AccessTokeSecret = tokens.AccessTokenSecret;
            m_jsonTW.PIN = pin;
            m_jsonTW.ID = tokens.UserId.ToString();
            m_jsonTW.Name = tokens.ScreenName;

            // 保存しておけば次回は twLogined.
            Storage.write(Json.json2Buf(m_jsonTW), e_StoragePath.DOCUMENTS, jsonSNS.Twitter);
            isTwLogined = true;

            viewUnVisible();
            twSuccess(tokens.AccessToken);
        }

        /// <summary>
        /// 本ビューを不可視化.
        /// </summary>
        private void viewUnVisible()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                parent.Children.Remove(this);
            });
        }
    }
}

/*
 * Lets a user sign in from an overlay view: the entered email and password go to TorvemexCloud as
 * a login request, and the cloud calls back into this view through its TorvemexCloudDelegate
 * members. On success the overlay is removed, the user's id and name are saved to document
 * storage, and OnLogin is raised. Every callback first moves to the main thread and shows an
 * alert. On failure, the busy indicator is hidden once the alert is dismissed.
 */
using torvemex.libs.view;
using torvemex.page.setting;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class loginAccount : ContentView, TorvemexCloudDelegate
    {
        /// <summary>
        /// Each of these fields takes its entry's text when that entry's completed handler fires.
        /// </summary>
        private string m_email = "";
        private string m_pw = "";
        private string m_username = "";

        public delegate void onLogin();

        /// <summary>
        /// Raised once a successful login has been saved to storage.
        /// </summary>
        public event onLogin OnLogin;

        public loginAccount()
        {
            InitializeComponent();
        }

        void onFocused(object sender, FocusEventArgs e)
        {
            // Indexes the top modal page, so at least one modal must be open. The page slides up
            // by a fifth of this view's height, so a height of 500 gives -100 over 250 ms.
            var key = App.Current.MainPage.Navigation.ModalStack.Count - 1;
            App.Current.MainPage.Navigation.ModalStack[key].TranslateTo(0, -this.Bounds.Height / 5, 250, Easing.Linear);
        }

        void onUnFocused(object sender, FocusEventArgs e)
        {
            var key = App.Current.MainPage.Navigation.ModalStack.Count - 1;
            App.Current.MainPage.Navigation.ModalStack[key].TranslateTo(0, 0, 250, Easing.Linear);
        }

        void onEmailCompted(object sender, EventArgs e)
        {
            m_email = ((Entry)sender).Text;
        }

        void onPWCompted(object sender, EventArgs e)
        {
            m_pw = ((Entry)sender).Text;
        }

        void onUserNameCompted(object sender, EventArgs e)
        {
            m_username = ((Entry)sender).Text;
        }

        void onLoginAccount(object sender, EventArgs args)
        {
            // Reads the entries directly, so text typed without pressing completion is still sent.
            LoginAccount(EntryEmail.Text, EntryPW.Text);
        }


        void LoginAccount(string email, string pw)
        {
            // Only null is rejected here. An empty string goes on to the request.
            if ((pw == null) || (email == null))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Current.MainPage.DisplayAlert("入力を完了してくだい。", "", "OK").ContinueWith((arg) =>
                    {
                    });
                });
                return;
            }

            // Runs the request off the UI thread. The indicator has to be shown through the main
            // thread.
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicatorLayout.IsVisible = true;
                });


                //モーダルと取りあえずマッチするように
                await Task.Delay(100);

                // Registers this view as the callback target before the request, so its result
                // arrives at the members below.
                TorvemexCloud.Delegate(this);
                await TorvemexCloud.TorvemexCloudGet<jsonUser>("&email=" + Uri.EscapeDataString(email) + "&password=" + Uri.EscapeDataString(pw), TorvemexCloud.REQUEST_LOGIN, null);

            });
        }


        public void OnSucess(JsonResponceUser json, string request)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // ContinueWith runs on the main thread after the alert is dismissed.
                App.Current.MainPage.DisplayAlert("ログイン成功", "", "OK").ContinueWith((arg) =>
                {
                    // Requires the parent to be an AbsoluteLayout; otherwise x is null and the
                    // next line throws.
                    var x = this.Parent as AbsoluteLayout;
                    settingViewMG.removeOverlay(x, x.Children.Count - 1);

                    //ユーザー情報保存
                    var json_user = json.data;
                    var info = new jsonUser();
                    info.UserId = json_user.userid;
                    info.UserName = json_user.username;


                    // Only the user id and name are kept; they are serialized and written under
                    // jsonUser.NAME.
                    var buf_b = Json.json2Buf(info);
                    var path = Storage.write(buf_b, e_StoragePath.DOCUMENTS,
                        jsonUser.NAME, null, "yyyy:MM:dd HH:mm:ss", false);


                    // Runs after the file is written, so subscribers can read the saved user.
                    OnLogin();

                }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        public void OnAlready(string request)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Current.MainPage.DisplayAlert("ログイン失敗", "メールアドレス、パスワードを確認してください。", "OK").ContinueWith((arg) =>
                {
                    // The indicator stays up until the alert is dismissed, which blocks a second
                    // attempt until then.
                    indicatorLayout.IsVisible = false;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        public void OnFailure(string request)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Current.MainPage.DisplayAlert("ログイン失敗", "メールアドレス、パスワードを確認してください。", "OK").ContinueWith((arg) =>
                {
                    indicatorLayout.IsVisible = false;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        public void OnError(string request)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Current.MainPage.DisplayAlert("通信失敗しました", "", "OK").ContinueWith((arg) =>
                {
                    indicatorLayout.IsVisible = false;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        /// <summary>
        /// These overloads do nothing; the login request here is handled by the four callbacks
        /// above.
        /// </summary>
        public void OnSucess<T>(T json) where T : class
        {
        }

        public void OnError<T>(T json) where T : class
        {
        }

        public void OnSucess<T>(string url, T json) where T : class
        {
        }

        public void OnSucessFile(string url, byte[] file)
        {
        }
    }
}

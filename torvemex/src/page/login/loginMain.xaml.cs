/*
 * Login menu view. Each button handler creates a login form and adds it to the `main` layout
 * through `settingViewMG.addView`. It then ties the form's success event to `gotoMainPage`, which
 * closes the current modal page. The account forms also switch the parent's `loginHeader` mode.
 * The SNS forms remove the last child of `main` on success or failure, then start the external
 * login.
 */
using System;

using Xamarin.Forms;

namespace torvemex.page.login
{
    public partial class loginMain : ContentView
    {
        public loginMain()
        {
            InitializeComponent();
        }

        void gotoMainPage()
        {
            // The pop only happens when the navigation stack of `Content` holds at least one modal
            // page; otherwise the call does nothing.
            if (Content.Navigation.ModalStack.Count > 0)
            {
                // The pop is queued onto the main thread from a thread-pool task, so it does not
                // run inline in the caller of `gotoMainPage`.
                System.Threading.Tasks.Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopModalAsync();
                    });
                });
            }
        }



        //-------------------------------------------------------------------------
        // イベント
        //-------------------------------------------------------------------------
        // アカウント作成ボタンを押したとき
        void onNewAccount(Object sender, EventArgs args)
        {
            var layout = this.main;

            var form = new page.login.loginAccountCreate();

            // アカウント作成に成功したとき
            form.OnSucess += () =>
                {
                    gotoMainPage();
                };

            page.setting.settingViewMG.addView(layout, form, Content, "loginAccountCreate");
            // Requires the parent to contain a `loginHeader` named "header"; otherwise `header` is
            // null here.
            var header = Parent.FindByName<loginHeader>("header");
            header.modeNewAccount();
        }

        // ログインボタンを押したとき
        void onBL(Object sender, EventArgs args)
        {
            var layout = this.main;

            var form = new page.login.loginAccount();

            // ログインしたとき
            form.OnLogin += () =>
            {
                gotoMainPage();
            };

            page.setting.settingViewMG.addView(layout, form, Content, "loginAccount");
            var header = Parent.FindByName<loginHeader>("header");
            header.modeBLAccount();
        }


        // FBログインボタンを押したとき
        void onFB(Object sender, EventArgs args)
        {
            var layout = this.main;
            var form = new page.login.loginSns();
            // ログインしたとき
            form.OnLogin += () =>
            {
                // Removes the last child of `main` before leaving. `OnFailed` does the same
                // removal, so that child is gone on either outcome.
                page.setting.settingViewMG.removeOverlay(layout, layout.Children.Count - 1);
                gotoMainPage();
            };
            form.OnFailed += () =>
            {
                page.setting.settingViewMG.removeOverlay(layout, layout.Children.Count - 1);
            };

            page.setting.settingViewMG.addView(layout, form, Content, "loginSns");

            // The external login gets the parent's `AbsoluteLayout` named "layout", not `main`.
            form.loginFB(Parent.FindByName<AbsoluteLayout>("layout"));
        }


        // TWログインボタンを押したとき
        void onTW(Object sender, EventArgs args)
        {
            var layout = this.main;
            var form = new page.login.loginSns();
            // ログインしたとき
            form.OnLogin += () =>
            {
                // Same removal-then-close pattern as `onFB`; only the final `loginTW` call
                // differs.
                page.setting.settingViewMG.removeOverlay(layout, layout.Children.Count - 1);
                gotoMainPage();
            };
            form.OnFailed += () =>
            {
                page.setting.settingViewMG.removeOverlay(layout, layout.Children.Count - 1);
            };

            page.setting.settingViewMG.addView(layout, form, Content, "loginSns");

            form.loginTW(Parent.FindByName<AbsoluteLayout>("layout"));
        }
    }
}

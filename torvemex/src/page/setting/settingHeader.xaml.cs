/*
 * Drives the settings header bar, where m_mode records which sub-screen is showing. Each mode
 * method sets m_mode, the title label and the caption of the single Done/Cancel button. The button
 * handler dispatches on m_mode: in INIT it closes the modal settings page; for pairing, tutorial
 * and sensor it tears down the overlay through RemoveView; for NEWACCOUNT it cancels the profile
 * overlay; other modes ignore the tap.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using torvemex.page.setting.profile;
using torvemex.page.tutorial;

namespace torvemex.page.setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class settingHeader : ContentView, settingDeviceListner
    {
        /// <summary>
        /// Holds one of the MODE_ constants and starts at 0 (MODE_INIT). The first four mode
        /// setters assign it on the main thread asynchronously, so a tap handled before that runs
        /// still sees the old mode.
        /// </summary>
        int m_mode;

        const int MODE_INIT = 0;
        const int MODE_PAIRING = 1;
        const int MODE_SENCER = 2;
        const int MODE_DEVICE = 3;
        const int MODE_FW = 4;
        const int MODE_FORMAT = 5;
        const int MODE_NEWACCOUNT = 6;
        const int MODE_SENSOR = 7;
        const int MODE_TUTORIAL = 8;

        const int TYPE_INIT = 0;
        const int TYPE_DEVICE = 1;
        const int TYPE_PRIFILLE = 2;

		public settingHeader()
		{
			InitializeComponent();

            onImageBtnInit();
		}
        //settingHeader
        //改変、追加時はここを変更すること

        void onImageBtnInit(){
            modeInit();

            // 画像ボタン
            // 完了&キャンセルボタン
            header_btn_setteingDone.onImageBtn += (object sender, EventArgs args, int tag) => {
                if (m_mode == MODE_INIT){
                    // Relies on the header's grandparent containing an element named
                    // page_settingPage. IsShow is cleared before the modal is popped without
                    // awaiting.
                    this.Parent.Parent.FindByName<settingPage>("page_settingPage").IsShow = false;
                    this.Navigation.PopModalAsync();

               }else if (m_mode == MODE_PAIRING){
                    RemoveView();
                }else if (m_mode == MODE_TUTORIAL){
                    RemoveView();
                }else if (m_mode == MODE_SENSOR){
                    RemoveView();
                }else if (m_mode == MODE_SENCER){
                }else if (m_mode == MODE_DEVICE){
                }else if (m_mode == MODE_FW){
                }else if (m_mode == MODE_FORMAT){
                }else if (m_mode == MODE_NEWACCOUNT){
                    // Walks from the grandparent to settingPage, then class_settingCenter, its
                    // Content, layout_settingCenter and finally Children[0]. This only works while
                    // settingCenter adds its profile as the first child.
                    settingProfile parent = ((settingProfile) (this.Parent.Parent.FindByName<settingPage>("page_settingPage").FindByName<settingCenter>("class_settingCenter")).Content.FindByName<AbsoluteLayout>("layout_settingCenter").Children[0]);
                    parent.cancelOverLay();
                }
            };
        }

        public void RemoveView (){
            try {
                // Expects the parent to be an AbsoluteLayout whose second child is the
                // settingProfile. Any cast, null or index failure here or below is swallowed.
                settingProfile sp = (settingProfile)(this.Parent as AbsoluteLayout).Children[1];
                sp.removeOverlay();

                // The overlay's first child is cast to tutorialCenter after removeOverlay has run.
                // If it is not a tutorialCenter, the cast throws and Cancel is skipped.
                tutorialCenter tc = (tutorialCenter) (sp.FindByName<AbsoluteLayout>("overlay").Children[0]);
                tc.Cancel();

            } catch(Exception){}

            // Runs whether or not the try block succeeded, returning the header to SETTING and
            // <BACK.
            modeInit();
        }

        public void modeInit(){
            Device.BeginInvokeOnMainThread(() => {
                m_mode = MODE_INIT;
                header_btn_setteingDone.IsVisible = true;
                header_label_mode.Text = "SETTING";
                header_btn_setteingDone.Text = "<BACK";
            });
        }

        public void modePairing(){
            Device.BeginInvokeOnMainThread(() => {
                m_mode = MODE_PAIRING;
                header_btn_setteingDone.IsVisible = true;
                header_label_mode.Text = "PAIRING";
                header_btn_setteingDone.Text = "<CANCEL";
            });
        }

        public void modeTutorial(){
            Device.BeginInvokeOnMainThread(() => {
                m_mode = MODE_TUTORIAL;
                header_btn_setteingDone.IsVisible = true;
                header_label_mode.Text = "TUTORIAL";
                header_btn_setteingDone.Text = "<CANCEL";
            });
        }

        public void modeSensor(){
            Device.BeginInvokeOnMainThread(() => {
                m_mode = MODE_SENSOR;
                header_btn_setteingDone.IsVisible = true;
                header_label_mode.Text = "SENSOR";
                header_btn_setteingDone.Text = "<CANCEL";
            });
        }

        /// <summary>
        /// Ends with the button hidden and its caption unchanged, and it runs synchronously.
        /// </summary>
        public void modePairingUnvisbleCancel(){
            m_mode = MODE_PAIRING;
            header_btn_setteingDone.IsVisible = true;
            header_label_mode.Text = "ペアリング";
            header_btn_setteingDone.IsVisible = false;
        }

        /// <summary>
        /// This setter and the ones below touch the UI directly, so callers must already be on the
        /// main thread.
        /// </summary>
        public void modeSencer(){
            m_mode = MODE_SENCER;
            header_btn_setteingDone.IsVisible = true;
            header_label_mode.Text = "まばたきセンサー設定";
            header_btn_setteingDone.Text = "<CANCEL";
        }

        public void modeDevice(){
            m_mode = MODE_DEVICE;
            header_btn_setteingDone.IsVisible = true;
            header_label_mode.Text = "デバイス情報";
            header_btn_setteingDone.Text = "<CANCEL";
        }

        public void modeFW(){
            m_mode = MODE_FW;
            header_btn_setteingDone.IsVisible = true;
            header_label_mode.Text = "ファームウェア確認";
            header_btn_setteingDone.Text = "<CANCEL";
        }

        public void modeFormat(){
            m_mode = MODE_FORMAT;
            header_btn_setteingDone.IsVisible = true;
            header_label_mode.Text = "工場出荷状態";
            header_btn_setteingDone.Text = "<CANCEL";
        }

        /// <summary>
        /// In this mode the button cancels the profile overlay instead of calling RemoveView.
        /// </summary>
        public void modeNewAccount(){
            m_mode = MODE_NEWACCOUNT;
            header_btn_setteingDone.IsVisible = true;
            header_label_mode.Text = "Torvemexアカウント作成";
            header_btn_setteingDone.Text = "<CANCEL";
        }
    }
}

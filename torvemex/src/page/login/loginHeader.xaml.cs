/*
 * Header view for the login screen: a title label plus one done button whose tap action depends on
 * the mode held in m_mode. Callers choose the mode through the mode methods, which set m_mode
 * together with the label text and button visibility. A tap therefore acts on whichever mode was
 * set last. In the account modes a tap closes the topmost overlay of the parent page's layout and
 * returns the header to the initial mode.
 */
using Xamarin.Forms;
using torvemex.src.main.views.parts;
using torvemex.page.setting;

namespace torvemex.page.login
{
	public partial class loginHeader : ContentView,settingDeviceListner
	{
		/** セッティングモード */
		private int m_mode = 0;		
		/// <summary>
		/// The methods below set only MODE_INIT and MODE_NEWACCOUNT; the other modes are only
		/// tested in the tap handler.
		/// </summary>
		private const int MODE_INIT = 0;		//ログイン	
		private const int MODE_PAIRING = 1;		//ペアリング
		private const int MODE_SENCER = 2;		//センサー認証
		private const int MODE_DEVICE = 3;		//デバイス権限付与	
		private const int MODE_FW = 4;			//アプリケーションアップデート
		private const int MODE_FORMAT = 5;		//フォーマット
		private const int MODE_NEWACCOUNT = 6;	//アカウントの新規作成

		/** 画面モード */
		private const int TYPE_INIT = 0;	//初期化
		private const int TYPE_DEVICE = 1;	//端末保存
		private const int TYPE_PRIFILLE = 2;//外部保存
		
	

		public loginHeader ()
		{
			InitializeComponent ();
			// The handler is attached once here and reads m_mode at tap time, so later mode
			// changes need no re-wiring.
			onImageBtnInit ();
		}

		/** 項目選択 */
		private void onImageBtnInit ()
		{
			//リスナーを取得
			header_btn_setteingDone.onImageBtn += (sender, args,tag) => 
			{	
				//ログイン
				if(m_mode == MODE_INIT){
					// In the initial mode the tap pops the top modal page; the returned task is
					// not awaited.
					this.Navigation.PopModalAsync();
				}
				//カメラ通信
				else if(m_mode == MODE_PAIRING || m_mode == MODE_SENCER || m_mode == MODE_DEVICE || m_mode == MODE_FW || m_mode == MODE_FORMAT){
					settingCenter center = this.Parent.Parent.FindByName<settingCenter>("class_settingCenter");
					AbsoluteLayout layout = ((Element)center.Content).FindByName<AbsoluteLayout>("layout_settingCenter");
				}
				//ユーザーアカウント設定
				else if(m_mode == MODE_NEWACCOUNT){
					// Goes one level up to the loginMain named "main", then to its layout, also
					// named "main", whose children hold the overlays.
					loginMain main = this.Parent.FindByName<loginMain>("main");
					AbsoluteLayout layout = ((Element)main.Content).FindByName<AbsoluteLayout>("main");
					// The overlay added last is the last child, so Count - 1 picks it; with no
					// children the index passed is -1.
					settingViewMG.removeOverlay(layout, layout.Children.Count - 1);
					// Returning to the initial mode hides the button again, so a second tap cannot
					// remove another overlay.
					modeInit();
				}
			};
		}
		
		/** ヘッダー */
		public void modeInit(){
			m_mode = MODE_INIT;
			// The initial mode hides the done button and clears its text.
			header_btn_setteingDone.IsVisible = false;
			header_label_mode.Text = "Torvemexログイン";
			header_btn_setteingDone.Text = "";
		}
		
		/** アカウント */
		public void modeBLAccount(){
			// All four account modes share MODE_NEWACCOUNT and differ only in the title, so the
			// cancel tap behaves the same for each.
			m_mode = MODE_NEWACCOUNT;
			header_btn_setteingDone.IsVisible = true;
			header_label_mode.Text = "Torvemex Login";
			header_btn_setteingDone.Text = "<CANCEL";
		}
		
		/** アカウント */
		public void modeTWAccount(){
			m_mode = MODE_NEWACCOUNT;
			header_btn_setteingDone.IsVisible = true;
			header_label_mode.Text = "Twitter Login";
			header_btn_setteingDone.Text = "<CANCEL";
		}
		
		/** アカウント */
		public void modeFBAccount(){
			m_mode = MODE_NEWACCOUNT;
			header_btn_setteingDone.IsVisible = true;
			header_label_mode.Text = "Facebook Login";
			header_btn_setteingDone.Text = "<CANCEL";
		}
		
		/** アカウント */
		public void modeNewAccount(){
			m_mode = MODE_NEWACCOUNT;
			header_btn_setteingDone.IsVisible = true;
			header_label_mode.Text = "Torvemexアカウント作成";
			header_btn_setteingDone.Text = "<CANCEL";
		}
	}
}

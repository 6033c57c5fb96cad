using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net.Http;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms.Xaml;
using System.Linq;
using torvemex.page.main.view;

namespace torvemex.page.setting.profile
{
	public partial class settingProfile : ContentView ,IImagePicker,TorvemexCloudDelegate, BluetoothDelegate
    {
        #region Member

        jsonUser m_jsonUser = new jsonUser ();
        private  torvemex.page.loading.TermsOfService m_termsPage;
        private JsonFW m_jsonFW = new JsonFW();
        private jsonBluetooth m_param = new jsonBluetooth();
        private BtDeviceParam m_deviceParam = new BtDeviceParam();
        private int m_FWSettingType;

        #endregion

        #region define

        private const int FW_VERSION = 0;
        private const string URL_FAQ = "https://www.vendor.example/faq/";
        private static readonly string URL_FWBIN = Environment.GetEnvironmentVariable("TORVEMEX_FWBIN_URL") ?? "https://cloud.vendor.example/static/fw/";
        private const int FW_SETTING_UPDATE = 1;
        private const int FW_SETTING_CAMERA = 2;
        private const int FW_SETTING_CAMERAREBOOT = 3;
        private const string CAMERA_1_2MPIXELS = "1.2M pixels";
        private const string CAMERA_5MPIXELS = "5M pixels";

        jsonSNS m_jsonTW = new jsonSNS();
        jsonSNS m_jsonFB = new jsonSNS();

        //snsView
        private snsFBLogin m_loginFBView;
        private snsTWLogin m_loginTWView;
        #endregion

        public settingProfile ()
		{
            InitializeComponent ();
            init();
            initSns();
            initBluetooth();
            initTutorial();
            initSensor();
            initFAQ();
            initFwUpdate();
            initCONTRACT();
            initIcon();
            initCamera();
            initDev();
            ReloadVersionText();
        }

        private void init()
        {
            m_jsonUser = (jsonUser)(Json.buf2Json<jsonUser>(Storage.read(e_StoragePath.DOCUMENTS, jsonUser.NAME), new jsonUser()));
            #region ICON-GestureRecognizer
            TapGestureRecognizer tapGesturePference = new TapGestureRecognizer();
            tapGesturePference.Tapped += (s, e) =>
            {
                MediaPicker.openGallery(this);

            };
            this.icon.GestureRecognizers.Add(tapGesturePference);
            #endregion

            #region BL-GestureRecognizer
            // Torvemexアカウント: サインイン画面を開く
            TapGestureRecognizer tapGestureBLLogin = new TapGestureRecognizer();
            tapGestureBLLogin.Tapped += (s, e) =>
            {
                PageManeger.LonginPage((ContentPage)this.Parent.Parent);
            };
            this.bl.GestureRecognizers.Add(tapGestureBLLogin);
            #endregion

            if (!(m_jsonUser.UserName.Equals("")))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    entryName.Text = m_jsonUser.UserName;

                });

            }
            this.entryName.Focused += (object sender, FocusEventArgs e) =>
            {
                Application.Current.MainPage.TranslateTo(0, -100, 100, Easing.Linear);

            };
            this.entryName.Unfocused += (object sender, FocusEventArgs e) =>
            {
                Application.Current.MainPage.TranslateTo(0, 0, 100, Easing.Linear);

            };

        }

        public void Reload()
        {
            ReloadVersionText();
        }

        private void initIcon()
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                // With no stored icon the bundled "btn_torvemex" image is used.
                byte[] buf = Storage.read(e_StoragePath.DOCUMENTS, jsonUser.ICON);
                if (buf != null)
                {
                    icon.BackGroundImage = ImageUtil.createRawImage(buf); ;
                }
                else
                {
                    icon.BackGroundImage = ImageUtil.createRawImageFromResource("btn_torvemex", ".png");
                }

                AbsoluteLayout.SetLayoutFlags(icon, AbsoluteLayoutFlags.PositionProportional);
                // The icon is a circle half the screen width across: a 360-wide screen gives a
                // 180×180 view with a corner radius of 90.
                AbsoluteLayout.SetLayoutBounds(icon, new Rectangle(0.5, 0.1, App.ScreenWidth / 2, App.ScreenWidth / 2));
                icon.HeightRequest = App.ScreenWidth / 2;
                icon.WidthRequest = App.ScreenWidth / 2;
                icon.BorderRadius = icon.WidthRequest / 2;
            });
        }


        private void initSns()
        {

            m_jsonFB = (jsonSNS)(Json.buf2Json<jsonSNS>(Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Facebook), new jsonSNS()));
            m_jsonTW = (jsonSNS)(Json.buf2Json<jsonSNS>(Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Twitter), new jsonSNS()));

            #region FB-GestureRecognizer
            // Recognizers are cleared first because initSns runs again after an SNS login and
            // would otherwise pile up handlers.
            this.fb.GestureRecognizers.Clear();
            // An SNS record whose ID is a single space counts as not linked; only then is a tap
            // recognizer attached.
            if (!m_jsonFB.ID.Equals(" "))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.fb.Source = ImageSource.FromFile("btn_fb_on");

                });


            }
            else
            {
                TapGestureRecognizer tapGestureFBLogin = new TapGestureRecognizer();
                tapGestureFBLogin.Tapped += (s, e) =>
                {
                    loginFB(profileLayout);
                };
                this.fb.GestureRecognizers.Add(tapGestureFBLogin);
            }
            #endregion

            #region TW-GestureRecognizer

            this.tw.GestureRecognizers.Clear();
            if (!m_jsonTW.ID.Equals(" "))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.tw.Source = ImageSource.FromFile("btn_tw_on");

                });
            }
            else
            {
                TapGestureRecognizer tapGestureTWLogin = new TapGestureRecognizer();
                tapGestureTWLogin.Tapped += (s, e) =>
                {
                    loginTW(profileLayout);
                };
                this.tw.GestureRecognizers.Add(tapGestureTWLogin);
            }
            #endregion


            if (!(m_jsonUser.UserId.Equals("") ))
            {
                Device.BeginInvokeOnMainThread(() =>
                {


                });

            }

        }

        private void initBluetooth()
        {


            TapGestureRecognizer tapGestureFBLogin = new TapGestureRecognizer();
            tapGestureFBLogin.Tapped += (s, e) =>
            {
                // The header is found two levels up the parent chain, so this view must be placed
                // at that depth under the settings page or the lookup fails.
                var headerView = this.Parent.Parent.FindByName<settingHeader>("class_settingHeader");
                headerView.modePairing();
                settingViewMG.initOverlay(overlay);

                Device.BeginInvokeOnMainThread(() =>
                {

                    var centerView = new page.tutorial.tutorialCenter(page.tutorial.tutorialCenter.TYPE_PIARING);
                    settingViewMG.addView(overlay, centerView, this.Content, "tutorialCenter");

                    centerView.OnCancel += () =>
                    {
                        settingViewMG.removeAllOverlay(overlay);
                        headerView.RemoveView();

                    };
                });
            };
            // Failures while attaching recognizers are swallowed, so a missing element leaves that
            // entry without a tap action and no error is shown.
            try
            {
                this.BluetoothParing.GestureRecognizers.Add(tapGestureFBLogin);
                this.BluetoothParingImage.GestureRecognizers.Add(tapGestureFBLogin);
            }
            catch (Exception)
            {
            }

        }

        private void initTutorial()
        {

            TapGestureRecognizer tapGestureFBLogin = new TapGestureRecognizer();
            tapGestureFBLogin.Tapped += (s, e) =>
            {
                var headerView = this.Parent.Parent.FindByName<settingHeader>("class_settingHeader");
                headerView.modeTutorial();
                settingViewMG.initOverlay(overlay);

                Device.BeginInvokeOnMainThread(() =>
                {

                    var centerView = new page.tutorial.tutorialCenter(page.tutorial.tutorialCenter.TYPE_TUTORIALSETTINGPAGE);
                    settingViewMG.addView(overlay, centerView, this.Content, "tutorialCenter");

                    centerView.OnCancel += () =>
                    {
                        settingViewMG.removeAllOverlay(overlay);
                        headerView.RemoveView();

                    };
                });
            };
            try
            {
                this.Tutorial.GestureRecognizers.Add(tapGestureFBLogin);
                this.TutorialImage.GestureRecognizers.Add(tapGestureFBLogin);
            }
            catch (Exception)
            {
            }
        }

        private void initSensor()
        {


            TapGestureRecognizer tapGestureFBLogin = new TapGestureRecognizer();
            tapGestureFBLogin.Tapped += (s, e) =>
            {
                var headerView = this.Parent.Parent.FindByName<settingHeader>("class_settingHeader");
                headerView.modeSensor();
                settingViewMG.initOverlay(overlay);

                Device.BeginInvokeOnMainThread(() =>
                {

                    var centerView = new page.tutorial.tutorialCenter(page.tutorial.tutorialCenter.TYPE_SENSOR);
                    settingViewMG.addView(overlay, centerView, this.Content, "tutorialCenter");

                    centerView.OnCancel += () =>
                    {
                        settingViewMG.removeAllOverlay(overlay);
                        headerView.RemoveView();

                    };
                });
            };
            try
            {
                this.BluetoothSensor.GestureRecognizers.Add(tapGestureFBLogin);
                this.BluetoothSensorImage.GestureRecognizers.Add(tapGestureFBLogin);
            }
            catch (Exception)
            {
            }

        }


        private void initFAQ()
        {


            TapGestureRecognizer tapGestureFBLogin = new TapGestureRecognizer();
            tapGestureFBLogin.Tapped += (s, e) =>
            {
                Device.OpenUri(new Uri(URL_FAQ));

            };
            try
            {
                this.FAQ.GestureRecognizers.Add(tapGestureFBLogin);
                this.FAQImage.GestureRecognizers.Add(tapGestureFBLogin);
            }
            catch (Exception)
            {
            }

        }


        private void initFwUpdate()
        {
            m_jsonFW = (JsonFW)(Json.buf2Json<JsonFW>(Storage.read(e_StoragePath.DOCUMENTS, JsonFW.NAME), new JsonFW()));
            #region FW-GestureRecognizer
            TapGestureRecognizer tapGestureFWUpdate = new TapGestureRecognizer();
            tapGestureFWUpdate.Tapped += (s, e) =>
            {
                FWUpdate();

            };
            this.FwUpdate.GestureRecognizers.Add(tapGestureFWUpdate);
            #endregion
            this.FwUpdateImage.GestureRecognizers.Add(tapGestureFWUpdate);

        }


        private void initCamera()
        {
            // The firmware record is read again here, just as in initFwUpdate; both fill the same
            // field.
            m_jsonFW = (JsonFW)(Json.buf2Json<JsonFW>(Storage.read(e_StoragePath.DOCUMENTS, JsonFW.NAME), new JsonFW()));
            #region FW-GestureRecognizer
            TapGestureRecognizer tapGestureResolution = new TapGestureRecognizer();
            tapGestureResolution.Tapped += (s, e) =>
            {
                Resolution();

            };
            this.Camera.GestureRecognizers.Add(tapGestureResolution);
            #endregion
            this.CameraImage.GestureRecognizers.Add(tapGestureResolution);

        }


        /// <summary>
        /// 開発: Debug ビルドでは工場用画面を開く行を表示する. Release ビルドでは非表示のまま.
        /// </summary>
        private void initDev()
        {
#if DEBUG
            ((View)this.dev.Parent).IsVisible = true;
            TapGestureRecognizer tapGestureDev = new TapGestureRecognizer();
            tapGestureDev.Tapped += (s, e) =>
            {
                App.factorypage = new torvemex.src.main.debug.factory.usb.factoryPage();
                this.Content.Navigation.PushModalAsync(new NavigationPage(App.factorypage), true);
            };
            this.dev.GestureRecognizers.Add(tapGestureDev);
            this.devImage.GestureRecognizers.Add(tapGestureDev);
#endif
        }


        private void initCONTRACT()
        {
            m_termsPage = new torvemex.page.loading.TermsOfService(torvemex.page.loading.TermsOfService.TYPE_SETTING);
            TapGestureRecognizer tapGestureContract = new TapGestureRecognizer();
            tapGestureContract.Tapped += (s, e) =>
            {

                // IsShow stops a second tap from pushing the terms page again while it is shown;
                // the same page instance is reused on every tap.
                if (!m_termsPage.IsShow)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        m_termsPage.IsShow = true;
                        this.Content.Navigation.PushModalAsync(new NavigationPage(m_termsPage), true).ContinueWith(delegate
                        {

                                                    });

                    });
                }
            };

            try
            {
                this.CONTRACT.GestureRecognizers.Add(tapGestureContract);
                this.CONTRACTImage.GestureRecognizers.Add(tapGestureContract);

            }
            catch (Exception)
            {
            }

        }


    public void ReloadVersionText()
		{
			Device.BeginInvokeOnMainThread (() => {
				var dic = UtilBt.GetFWVersion();
				if(dic!=null){
					Firmware.Text = "Firmware : "+dic["version"];

				}else{
					Firmware.Text = "Firmware : FW / UPDATE CHECK";
				}
			});
		}

		#region IUpdateUserDataListener

		/// <summary>
		/// The entered name is saved locally and handed to ProfileUpdate when editing ends, not on
		/// every keystroke.
		/// </summary>
		void onTextCompted(object sender, EventArgs e)
		{
            m_jsonUser.UserName = entryName.Text;
            ProfileUpdate();
            entryName.editorText = entryName.Text;

        }

		void onTextChanged(object sender, TextChangedEventArgs e)
		{
			// Names are limited to 20 characters; longer input is replaced by the last accepted
			// name. editorText is cleared first so that the reset is applied even when the value
			// does not change.
			if (((Entry)sender).Text.Length > 20)
			{
                entryName.editorText = "";
                entryName.editorText = m_jsonUser.UserName;
                return;
			}
			m_jsonUser.UserName= entryName.Text;
		}

		#endregion

		public void removeOverlay(){
			var headerView = this.Parent.Parent.FindByName<settingHeader>("class_settingHeader");
			headerView.modeInit();
			settingViewMG.removeAllOverlay(overlay);
		}

		public void cancelOverLay(){
            var headerView = this.Parent.Parent.FindByName<settingHeader>("class_settingHeader");
			headerView.modeInit();

			// Only the topmost child of the layout is removed, which is the last overlay added.
			settingViewMG.removeOverlay(layout,layout.Children.Count-1);
		}

        
        #region IImagePicker
        public void OnImageSelect(byte[] buf, e_MediaType type)
        {

            if (type == e_MediaType.JPG || type == e_MediaType.PNG)
            {
                Device.BeginInvokeOnMainThread(() =>
                 {

                     // The picked image is scaled by 0.2, so a 1250-pixel-wide picture becomes 250
                     // pixels wide; the smaller copy is both stored and shown.
                     byte[] buf_250 = ImageUtil.resize(ImageUtil.createRawImage(buf), 0.2).Buf;
                     icon.BackGroundImage = ImageUtil.createRawImage(buf_250);
                     // The icon is saved before ProfileUpdate, because ProfileUpdate reads the
                     // icon back from storage.
                     Storage.write(buf_250, e_StoragePath.DOCUMENTS, jsonUser.ICON);
                     ProfileUpdate();
                });
            }
        }
        public void OnImageSelectCancel()
        {
        }

        public void OnActionPicker()
        {
        }
        #endregion

        #region PrivateFunctions

        private void ProfileUpdate()
        {
            #region user-update
            // The user record is written first and then read back, so the form is built from what
            // was actually stored.
            // サインインで保存されたアカウントの ID を使う
            m_jsonUser.UserId = ((jsonUser)Json.buf2Json<jsonUser>(Storage.read(e_StoragePath.DOCUMENTS, jsonUser.NAME), m_jsonUser)).UserId;
            Storage.write(Json.json2Buf(m_jsonUser), e_StoragePath.DOCUMENTS, jsonUser.NAME);

            jsonUser senduser = (jsonUser)(Json.buf2Json<jsonUser>(Storage.read(e_StoragePath.DOCUMENTS, jsonUser.NAME), null));
            byte[] usericon = Storage.read(e_StoragePath.DOCUMENTS, jsonUser.ICON);
            TorvemexCloud.Delegate(this);
            var formContent = new MultipartFormDataContent();
            formContent.Add(new StringContent(TorvemexCloud.REQUEST_UPDATEACCOUNT), "request");
            formContent.Add(new StringContent(senduser.UserId), "userid");
            formContent.Add(new StringContent(senduser.UserName), "username");
            // The icon part is added only when an icon file exists; the user id and name are
            // always sent.
            if (usericon != null){
				formContent.Add(new ByteArrayContent(usericon), "usericon");
			}
            TorvemexCloud.TorvemexCloudPost<JsonResponceUser>(formContent, TorvemexCloud.REQUEST_UPDATEACCOUNT);
            #endregion
        }

        #region FW_UPDATE

        private void FWUpdate(){
			ReloadVersionText();
			m_FWSettingType = FW_SETTING_UPDATE;
			FWUpdateBackGroudAdd();
            FWUpdateBtConnect();
        }

        private void FWUpdateBackGroudAdd()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
				
				//バックグラウンド
				((AbsoluteLayout)Parent).Children.Add(UtilView.IndicatorLayout);

            });


        }
        /// <summary>
        /// Removal also disconnects classic Bluetooth, so each exit from the firmware and
        /// resolution flows must go through here exactly once to release the link.
        /// </summary>
        private void FWUpdateBackGroudRemove()
		{
			Device.BeginInvokeOnMainThread(() =>
				{
					((AbsoluteLayout)Parent).Children.Remove(UtilView.IndicatorLayout);
				});
			Bluetooth.DisConnectClassic();

        }

		/// <summary>
		/// The stored device record is reloaded each time, so a pairing made since the screen
		/// opened is used.
		/// </summary>
		private void FWUpdateBtConnect(){
            
            BluetoothInit();
			Bluetooth.Delegate(this);
			// Only a stored device whose name contains "Torvemex" is connected; otherwise the user
			// is asked to pair and the indicator is removed at once.
			if (!m_deviceParam.DeviceName.Contains("Torvemex")){
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Application.Current.MainPage.DisplayAlert("Pairing", "Pair your TORVEMEX", "OK");
	
				});
				FWUpdateBackGroudRemove();
				return;
			}

			// ConnectClassic runs off the UI thread; the flow continues only through
			// OnConnectedClassic or OnConnectFailureClassic, so the indicator added earlier stays
			// up until one of them or a later step removes it.
			Task.Run(() =>
			{
				Bluetooth.ConnectClassic(m_deviceParam);
			});

        }

		public void FWUpdateBtVerCheck()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				bool res = false;
				// m_FWSettingType picks the path: FW_SETTING_UPDATE asks the user first, while
				// FW_SETTING_CAMERA goes straight on, because the version check there only guards
				// the resolution change.
				if (m_FWSettingType == FW_SETTING_UPDATE)
				{
					res = await Application.Current.MainPage.DisplayAlert("FW", "Check FW version", "OK", "CANCEL");
				}
				else if (m_FWSettingType == FW_SETTING_CAMERA)
				{
					res = true;
				}
				if (res)
				{
					// The version must be read from the camera before the cloud comparison,
					// because FWUpdateCloudCheck relies on UtilBt.GetFWVersion holding the
					// camera's values.
					if (await UtilBt.GetFW2Torvemex() != null)
					{
						FWUpdateCloudCheck();
					}
					else
					{
						await Application.Current.MainPage.DisplayAlert("F/W", "NetWork Error", "OK");
						FWUpdateBackGroudRemove();
					}
				}
				else
				{
					FWUpdateBackGroudRemove();
				}


			});



		}

		private void FWUpdateCloudCheck()
        {
			Device.BeginInvokeOnMainThread(async () =>
			{
				var torvemexStatus = UtilBt.GetFWVersion();
				// The cloud lookup is keyed by the camera's "os" value, and it is skipped when no
				// camera version is known, which is then reported as a network error.
				var cloudStatus = torvemexStatus != null ? await UtilBt.GetFW2Cloud(torvemexStatus["os"]) : null;

				if (cloudStatus != null && torvemexStatus!=null)
				{
					// Any difference between the versions counts as an update, whether the cloud
					// version is newer or older, because the strings are compared for equality and
					// not ordered.
					if (!torvemexStatus["version"].Equals(cloudStatus["version"]))
					{
						// The firmware file name from the cloud status is appended to URL_FWBIN to
						// build the download address.
						byte[] bin = await TorvemexCloud.TorvemexCloudFile(URL_FWBIN + cloudStatus["firmware"]);
						if (bin == null)
						{
							await Application.Current.MainPage.DisplayAlert("FW", "DownLoad Error", "OK");
							FWUpdateBackGroudRemove();
						}
						else
						{
							FWUpdateSmdCmd(cloudStatus, bin, torvemexStatus["version"], cloudStatus["version"]);

						}

					}
					else
					{
						if (m_FWSettingType == FW_SETTING_UPDATE)
						{
							await Application.Current.MainPage.DisplayAlert("FW", "Your TORVEMEX is up-to-date", "OK");
							FWUpdateBackGroudRemove();

						}
						else if (m_FWSettingType == FW_SETTING_CAMERA)
						{
							ResolutionChenge();
						}
						// This refreshes the label after the check, because the camera version has
						// now been read.
						ReloadVersionText();

					}
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("FW", "NetWork Error", "OK");
					FWUpdateBackGroudRemove();
				}
			});
        }


        private void FWUpdateSmdCmd(Dictionary<string, string> status, byte[] bin, string cameraVersion, string cloudVersion ){

            
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool res = false;
                // Example: with camera version "1.0" and cloud version "1.1" the dialog shows "FW
                // : 1.0 -> 1.1".
                string versionText = "FW : " + cameraVersion + " -> " + cloudVersion;
                if (m_FWSettingType == FW_SETTING_UPDATE){
					res = await Application.Current.MainPage.DisplayAlert("FW", "Are you sure you want to update the FW of  your TORVEMEX? \n"+versionText, "OK", "CANCEL");

				}else if (m_FWSettingType == FW_SETTING_CAMERA){
                    res = await Application.Current.MainPage.DisplayAlert("CAMERA", "FW Are you sure you want to update your TORVEMEX to the latest FW? \n" + versionText, "OK", "CANCEL");
                }

                if (res)
                {

                    string cShasum = status["sha1"];
                    string cFilename = status["firmware"];

                    // ファームウェアを本体へ送る
                    Bluetooth.SendCmdClassic("mf_fw_update_st binary " + cFilename + " " + cShasum + " " + bin.Length);
                    await Task.Delay(100);
                    Bluetooth.SendBufferClassic(bin);

                    if (m_FWSettingType == FW_SETTING_UPDATE)
					{
						await Application.Current.MainPage.DisplayAlert("UPDATE", "When your TORVEMEX is off, turn it on again", "OK");

					}
					else if (m_FWSettingType == FW_SETTING_CAMERA)
					{
						await Application.Current.MainPage.DisplayAlert("UPDATE", "When your TORVEMEX is off, turn it on again", "OK");
                    }
                    // The stored firmware record is reset to an empty JsonFW, so the saved
                    // firmware state starts over after an update is confirmed.
                    Storage.write(Json.json2Buf(new JsonFW()), e_StoragePath.DOCUMENTS, JsonFW.NAME);
					ReloadVersionText();

					// Every branch here ends with FWUpdateBackGroudRemove, which removes the
					// indicator and also drops the classic Bluetooth connection.
					FWUpdateBackGroudRemove();
					

				}else{
					FWUpdateBackGroudRemove();
				}

            });



        }

		#endregion


		#region Resolution
		private void Resolution()
		{
			ReloadVersionText();
			m_FWSettingType = FW_SETTING_CAMERA;
			FWUpdateBackGroudAdd();
            FWUpdateBtConnect();
		}

		private void ResolutionChenge()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                string res = await Application.Current.MainPage.DisplayActionSheet("Do you want to change resolution? Please select either resolution you want.", "CLOSE", CAMERA_1_2MPIXELS, CAMERA_5MPIXELS);

                string cmd = "";
                // DisplayActionSheet returns "CLOSE" for the cancel button and null when the sheet
                // is dismissed; anything that is not one of the two resolution labels ends the flow
                // and removes the indicator.
                if (CAMERA_1_2MPIXELS.Equals(res))
                {
                    // The 1.2M option maps to "set_resolution 0" and the 5M option to
                    // "set_resolution 1"; the labels must match the strings passed to the action
                    // sheet.
                    cmd = "set_resolution 0";
                }
                else if (CAMERA_5MPIXELS.Equals(res))
                {
                    cmd = "set_resolution 1";

                }
                else
                {
                    FWUpdateBackGroudRemove();
                    return;
                }

                // This first read drains whatever is already buffered, so that the read after the
                // command holds only the reply to it.
                Bluetooth.ReadClassic();
                // The 100 ms waits give the camera time between the drain, the command and its
                // reply; shortening them can make the second read miss the reply.
                await Task.Delay(100);
                Bluetooth.SendCmdClassic(cmd);
                await Task.Delay(100);

                byte[] reply = Bluetooth.ReadClassic ();
                // The camera's reply is read as ASCII and success is taken only when it contains
                // "pass"; any other reply, including an empty one, counts as failure and the
                // reboot is not sent.
                if( System.Text.Encoding.GetEncoding("ASCII").GetString (reply,0,reply.Length).Contains("pass")){
                    m_FWSettingType = FW_SETTING_CAMERAREBOOT;
                    Bluetooth.SendCmdClassic("reboot");
                    await Task.Delay(100);
                    Bluetooth.DisConnectClassic();
                    // The one-second wait after disconnecting lets the camera begin rebooting
                    // before the user is asked to turn it on again.
                    await Task.Delay(1000);
                    await Application.Current.MainPage.DisplayAlert("CAMERA", " TORVEMEX Turn on the TORVEMEX", "OK");
                    FWUpdateBackGroudRemove();
                }
                else{
                     await Application.Current.MainPage.DisplayAlert("CAMERA", "Resolution Change failed", "OK");
                     FWUpdateBackGroudRemove();
                }
            });
        }

        #endregion

        private void BluetoothInit()
        {
            //ステータスの取得
            jsonBluetooth json = (jsonBluetooth)(Json.buf2Json<jsonBluetooth>(Storage.read(e_StoragePath.DOCUMENTS, jsonBluetooth.NAME), null));
            if (json == null)
            {
                json = new jsonBluetooth();
            }
            m_deviceParam.DeviceAdress = json.Adress;
            m_deviceParam.DeviceName = json.Name;
            m_deviceParam.DevicePin = json.Pin;
        }

        public void OnConnectedBle(){}
		public void OnConnectedClassic()
		{
			// After the resolution change sends "reboot" the mode is FW_SETTING_CAMERAREBOOT, so a
			// reconnect callback in that mode must not restart the version check and prompt again.
			if(m_FWSettingType!= FW_SETTING_CAMERAREBOOT){
				Task.Run(() =>
				{
					FWUpdateBtVerCheck();

				});
			}
        }
        public void OnConnectFailureBle(){}
		public void OnConnectFailureClassic()
		{
			// The connection is dropped on purpose during the camera reboot, so a failure in that
			// mode is expected and no alert is shown.
			if(m_FWSettingType!= FW_SETTING_CAMERAREBOOT){
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Application.Current.MainPage.DisplayAlert("Torvemex", "Cannot connect TORVEMEX", "OK");
                    FWUpdateBackGroudRemove();
                });
			}
        }
        public void OnDisConnectedBle(){}
        public void OnDisConnectedClassic(){}
        public void OnDisConnectFailureBle(){}
        public void OnDisConnectFailureClassic(){}
        public void OnPairingBleFailure(){}
        public void OnPairingBleSucsses(BtDeviceParam deviceBleParam){}
        public void OnRecivedBle(byte[] buffer){}
        public void OnRecivedFailureBle(){}
        public void OnRecivedFailureClassic(){}
        public void OnReciveSuccessClassic(byte[] buffer){}
        public void OnScanBleFinish(){}
		public void OnScanFinish(){}

        #endregion


        #region TW

        private void loginTW(AbsoluteLayout layoutParent)
        {

            Task.Run(async () => {
                if (m_loginTWView == null)
                {
                    m_loginTWView = new snsTWLogin(layoutParent);
                    m_loginTWView.twLogin += () => {


                    };
                    m_loginTWView.twLogined += () =>
                    {
                        // アクセスキー取得のリクエスト
                        jsonSNS twJson = (jsonSNS)(Json.buf2Json<jsonSNS>(Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Twitter), null));
                        LoginSnsAccount(jsonSNS.Twitter, twJson.ID, twJson.Name, twJson.Accesstoken,twJson.Icon);

                    };
                    m_loginTWView.twSuccess += (string token) =>{
						jsonSNS twJson = (jsonSNS)(Json.buf2Json<jsonSNS>(Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Twitter), null));
						LoginSnsAccount(jsonSNS.Twitter, twJson.ID, twJson.Name, twJson.Accesstoken, twJson.Icon);
					};
                    m_loginTWView.twFailed += () => {
                        Device.BeginInvokeOnMainThread(() =>
                        {
							Application.Current.MainPage.DisplayAlert("Twitter", "ログイン失敗", "OK");
						});

                    };
                    m_loginTWView.twPincode += () => {
                        Device.BeginInvokeOnMainThread(() =>
                        {
							Application.Current.MainPage.DisplayAlert("連携確認", "PINコードを入力してくだい。", "確認");
						});
						
                    };
                    m_loginTWView.twPincodeFailed += () => {
                        Device.BeginInvokeOnMainThread(() =>
                        {
							Application.Current.MainPage.DisplayAlert("Twitter", "PINコード　エラー", "OK");

						});
                    };
                    m_loginTWView.twCancel += () => {

                    };
                }
                await m_loginTWView.LogIn();


            });


        }
        #endregion

        #region FB

        private void loginFB(AbsoluteLayout layoutParent)
        {
            Task.Run(async () =>
            {
                if (m_loginFBView == null)
                {
                    m_loginFBView = new snsFBLogin(layoutParent);

                    m_loginFBView.fbLogin += () =>
                    {

                    };
                    m_loginFBView.fbLogined += () =>
                    {

                        jsonSNS fbJson = (jsonSNS)(Json.buf2Json<jsonSNS>(Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Facebook), null));
                        LoginSnsAccount(jsonSNS.Facebook, fbJson.ID, fbJson.Name, fbJson.Accesstoken, fbJson.Icon);

                    };
                    m_loginFBView.fbSuccesed += () =>
                    {
                        jsonSNS fbJson = (jsonSNS)(Json.buf2Json<jsonSNS>(Storage.read(e_StoragePath.DOCUMENTS, jsonSNS.Facebook), null));
                        LoginSnsAccount(jsonSNS.Facebook, fbJson.ID, fbJson.Name, fbJson.Accesstoken, fbJson.Icon);
                    };
                    m_loginFBView.fbFailed += () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
						{
							Application.Current.MainPage.DisplayAlert("FaceBook", "ログイン失敗", "OK").ContinueWith(delegate
													{
													});
                        });
                    };
                    m_loginFBView.fbCancel += () =>
                    {
                    };
                    m_loginFBView.fbProfile += (string name, string id, string iconurl, byte[] icon) =>
                    {
                    };


                }
                await m_loginFBView.LogIn();
            });

        }
        #endregion

        #region SNSLOGIN
        private void LoginSnsAccount(string type, string id, string name, string token, byte[] icon) {

            Device.BeginInvokeOnMainThread(() =>
            {
                //バックグラウンド
                ((AbsoluteLayout)Parent).Children.Add(UtilView.IndicatorLayout);

            });

            Task.Run(async () =>
            {
                // The short delay lets the indicator added on the main thread appear before the
                // cloud request starts.
                await Task.Delay(100);
                TorvemexCloud.Delegate(this);

                // Login details go to the cloud as query parameters; the result comes back through
                // the delegate callbacks as well.
                await TorvemexCloud.TorvemexCloudGet<jsonUser>("&snstype=" + type + "&token=" + token + "&snsid=" + id + "&username=" + name, TorvemexCloud.REQUEST_SNSLOGIN,null);


                // The SNS icon is stored as the profile icon, so it replaces any picture the user
                // chose earlier.
                Storage.write(icon, e_StoragePath.DOCUMENTS, jsonUser.ICON);


				Device.BeginInvokeOnMainThread(() =>
				{
					((AbsoluteLayout)Parent).Children.Remove(UtilView.IndicatorLayout);


				});
			});



        }
        #endregion

        #region Cloud
        public void OnSucess(JsonResponceUser json, string request)
        {
            if (request.Equals(TorvemexCloud.REQUEST_SNSLOGIN))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("ログイン成功", "", "OK").ContinueWith(delegate
                    {

                        // On SNS login success only the id and name from the server are kept; the
                        // local user record is replaced and the SNS state and icon are loaded
                        // again.
                        JsonResponceUser thisjson = json;

                        jsonUser user = new jsonUser();
                        user.UserId = thisjson.data.userid;
                        user.UserName = thisjson.data.username;
                        Storage.write(Json.json2Buf(user), e_StoragePath.DOCUMENTS, jsonUser.NAME);

                        initSns();
                        initIcon();

                    }, TaskScheduler.FromCurrentSynchronizationContext());
                

                });

            }


        }

        public void OnAlready(string request)
        {
            if (request.Equals(TorvemexCloud.REQUEST_SNSLOGIN))
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("ログイン失敗", "", "OK").ContinueWith(delegate
                        {
                            
                        });

					});

            }
        }

        public  void OnFailure(string request)
        {
				// Only failures of the SNS login request produce an alert; a null request is
				// ignored.
				if (request != null)
				{
					if (request.Equals(TorvemexCloud.REQUEST_SNSLOGIN))
					{
                        Device.BeginInvokeOnMainThread(() =>
                            {
                                Application.Current.MainPage.DisplayAlert("ログイン失敗", "メールアドレス、パスワードを確認してください。", "OK").ContinueWith(delegate
                                {
                                });

							});
                    }
				}

        }

        public void OnError(string request)
        {
            if (request.Equals(TorvemexCloud.REQUEST_SNSLOGIN))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("通信失敗しました", "", "OK").ContinueWith(delegate
                    {
                    });

                });
            }
        }
        public void OnSucess<T>(T json) where T : class { }
		public void OnError<T>(T json) where T : class { }

		public void OnSucess<T>(string url, T json) where T : class { }
		public void OnSucessFile(string url, byte[] file) { }

        #endregion
    }


}

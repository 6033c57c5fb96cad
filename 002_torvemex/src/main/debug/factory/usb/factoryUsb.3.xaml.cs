using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Net.Http;
using CarouselView.FormsPlugin;
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using CoreTweet;
using torvemex.src.main.release.builder;
using torvemex.libs.ctr;
using torvemex.libs.model;
using torvemex.libs.view;

namespace torvemex.src.main.debug.factory.usb
{
	public partial class factoryUsb : ContentView
	{

		/// <summary>
		/// The page is built entirely in code by the local InitializeComponent below rather than
		/// from markup.
		/// </summary>
		public factoryUsb()
		{

			InitializeComponent();
		}

		#region "画面レイアウト"

		Button loginit;
		Button init;
		Button A0A;
		Button A0B;
		Button TORVEMEX_ID;
		Button B1;
		Button B2;
		Button B3;
		Button A1;
		Button A2;
		Button A3;
		Button A4;
		Button A5;
		Button A6;
		Button A7;
		Button C1;
		Button C2;
		Button C3;
		Button C4;
		Button C5;
		Button C6;
		Button C7;
		Button C8;
		Button D1;
		Button D2;
		Button D3;
		Button D4;
		Button D5;
		Button D6;
		Button TORVEMEX_BT;
		Button F1;
		Button F2;
		Button barcode;
		Button barcodeWrite;
		Button barcodeCheck;
		exCameraView CameraBarCode;
		Button G2A;
		Button G2B;
		Button G3;
		Button logEnd;

		/// <summary>
		/// The camera view starts hidden and disabled; it sits between the serial buttons and the
		/// mode buttons in the stack.
		/// </summary>
		private void InitializeComponent()
		{
			var stack = new StackLayout
			{
				BackgroundColor = Color.Aqua,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
			};

			loginit = addButton(stack, "ログ初期化", OnLogInit);
			init = addButton(stack, "初期化", OnButtonFormat);
			A0A = addButton(stack, "A0.0.ファイル書き込み準備", OnButton0A);
			A0B = addButton(stack, "A0.1.ファイル読み書きテスト", OnButton0B);
			TORVEMEX_ID = addTitle(stack, "TORVEMEX ID");
			B1 = addButton(stack, "B1.電流測定", OnButtonB1);
			B2 = addButton(stack, "B2.[充電停止]", OnButtonB2);
			B3 = addButton(stack, "B3.[充電再開]", OnButtonB3);
			A1 = addButton(stack, "A1.SDRAM", OnButton1);
			A2 = addButton(stack, "A2.カメラ確認", OnButton2);
			A3 = addButton(stack, "A3.センサー", OnButton3);
			A4 = addButton(stack, "A4.PMICテスト", OnButton4);
			A5 = addButton(stack, "A5.ガスゲージ", OnButton5);
			A6 = addButton(stack, "A6.サイバーガン", OnButton6);
			A7 = addButton(stack, "A7.日付設定", OnButton7);
			C1 = addButton(stack, "C1.[LED 赤]", OnButtonC1);
			C2 = addButton(stack, "C2.[LED 緑]", OnButtonC2);
			C3 = addButton(stack, "C3.[LED 青]", OnButtonC3);
			C4 = addButton(stack, "C4.[LED 水色]", OnButtonC4);
			C5 = addButton(stack, "C5.[LED 黃]", OnButtonC5);
			C6 = addButton(stack, "C6.[LED 紫]", OnButtonC6);
			C7 = addButton(stack, "C7.[LED 白]", OnButtonC7);
			C8 = addButton(stack, "C8.[LED 終了]", OnButtonC8);
			D1 = addButton(stack, "D1.[ノーマルシャッター]", OnButtonD1);
			D2 = addButton(stack, "D2.[サイバーガンシャッター]", OnButtonD2);
			D3 = addButton(stack, "D3.[サイバーガンスリープ終了]", OnButtonD3);
			D4 = addButton(stack, "D4.[サイバーガンスリープ音]", OnButtonD4);
			D5 = addButton(stack, "D5.[サイバーガンエラー]", OnButtonD5);
			D6 = addButton(stack, "D6.[サイバーガンブート]", OnButtonD6);
			TORVEMEX_BT = addTitle(stack, "TORVEMEX BT");
			F1 = addButton(stack, "F.[Bluetooth]", OnButtonBluetooth);
			F2 = addButton(stack, "F.[Bluetooth Check_OK]", OnButtonBluetoothOK);
			barcode = addButton(stack, "G1.[バーコード読み取り]開始", OnButtonG1A);
			barcodeWrite = addButton(stack, " [シリアル]書き込み", OnButtonG1B);
			barcodeCheck = addButton(stack, "  .[シリアル]確認", OnButtonG1C);

			CameraBarCode = new exCameraView
			{
				WidthRequest = 200,
				HeightRequest = 200,
				IsVisible = false,
				IsEnabled = false,
			};
			stack.Children.Add(CameraBarCode);

			G2A = addButton(stack, "G2_0.[ノーマルモード]", OnButtonG2A);
			G2B = addButton(stack, "G2_1.[サイバーガンモード]", OnButtonG2B);
			G3 = addButton(stack, "G3.[工場出荷]", OnButtonG3);
			logEnd = addButton(stack, "[ログ保存]", OnFinish);
			addButton(stack, "[再投入準備]", OnButtonZ, Color.Olive);
			addButton(stack, "[format all]", OnButtonZ3, Color.Olive);
			addButton(stack, "[ファイル書き込みテスト]", OnButtonE2, Color.Olive);

			var scroll = new ScrollView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Content = stack,
			};

			Content = scroll;
		}

		/// <summary>
		/// Shared by buttons and titles: every control gets a fixed 200x50 size, 10-unit margin and
		/// black 16pt text, so the list reads as one uniform column.
		/// </summary>
		static Button createButton(string text, Color backgroundColor, bool bordered)
		{
			var button = new Button
			{
				BackgroundColor = backgroundColor,
				Text = text,
				TextColor = Color.Black,
				FontSize = 16,
				WidthRequest = 200,
				HeightRequest = 50,
				Margin = new Thickness(10),
			};
			// Only action buttons are bordered; titles pass false, which keeps section headings
			// visually distinct from clickable rows.
			if (bordered)
			{
				button.BorderColor = Color.Black;
				button.BorderWidth = 2;
			}
			return button;
		}

		static Button addButton(StackLayout stack, string text, EventHandler clicked)
		{
			return addButton(stack, text, clicked, Color.White);
		}

		/// <summary>
		/// Buttons are appended in call order, so the order of addButton calls in
		/// InitializeComponent is the on-screen order staff work through.
		/// </summary>
		static Button addButton(StackLayout stack, string text, EventHandler clicked, Color backgroundColor)
		{
			var button = createButton(text, backgroundColor, true);
			button.Clicked += clicked;
			stack.Children.Add(button);
			return button;
		}

		/// <summary>
		/// A title is a Button with no Clicked handler attached, so tapping it does nothing; it
		/// only marks the start of a section.
		/// </summary>
		static Button addTitle(StackLayout stack, string text)
		{
			var button = createButton(text, Color.Blue, false);
			stack.Children.Add(button);
			return button;
		}

		#endregion

		#region "[UI] よく使うボタン"

		void OnLogInit(object sender, EventArgs e)
		{
			new ctrLog().log_file_init();
		}

		void OnButtonFormat(object sender, EventArgs e)
		{
			new ctrLog().onFormat();
		}

		#endregion


		#region "[A0.0.]"

		/// <summary>
		/// Three separate instances run in sequence: the log is exported before the log data is
		/// reset, so the earlier results are kept before the A0 access starts.
		/// </summary>
		void OnButton0A(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doExportLog();
			new modTorvemexHardWareIoCheck().doLogDataInit();
			new modTorvemexHardWareIoCheck().doAccessA0();
		}

		#endregion

		#region "[A0.1.]"

		void OnButton0B(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessA0B();
		}

		#endregion

		#region "[B1][IO]電流測定"

		/// <summary>
		/// Passes this page to the check so it can work against the view while current is being
		/// measured.
		/// </summary>
		void OnButtonB1(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().onDetectStart(this);
		}


		void OnButtonB2(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().onIvalidElectricFinish();
		}
		


		void OnButtonB3(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().DoB3();
		}
		#endregion





		#region "[IO]カメラ"

		void OnButton1(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().onDriveCamera(this);
		}

		#endregion


		#region "[IO][カメラ確認]"

		void OnButton2(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doDisplayA6Array();
		}

		#endregion



		#region "[IO][SENSOR確認]"

		/// <summary>
		/// Not attached to any button in the layout, so it only runs if wired up elsewhere.
		/// </summary>
		void doxyway(object sender, EventArgs e)
		{

			modTorvemexHardWareIoCheck mod = new modTorvemexHardWareIoCheck();

			// 素子を回すテスト
			mod.doAccessA7();
		}

		void OnButton3(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessA3();
		}

		#endregion




		#region "[PMIC]"

		void OnButton4(object sender, EventArgs e)
		{
			// 各項目を表示
			new modTorvemexHardWareIoCheck().doAccessA4();
		}


		/// <summary>
		/// The A6 button and the A5 button both call doAccessA5, so pressing either runs the same
		/// check.
		/// </summary>
		void OnButton6(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessA5(); //<!-- 2021/07/27 -->
		}

		void OnButton5(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessA5();
		}


		#endregion

		/// <summary>
		/// The A7 button runs doAccessA6, not doAccessA7; labels and method letters do not line up
		/// one to one.
		/// </summary>
		void OnButton7(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessA6();
		}



		#region "[LED]"

		void OnButtonC1(object sender, EventArgs e)
		{
            new modTorvemexHardWareIoCheck().doC1();
		}

		void OnButtonC2(object sender, EventArgs e)
		{
            new modTorvemexHardWareIoCheck().doC2();
        }

		void OnButtonC3(object sender, EventArgs e)
		{
            new modTorvemexHardWareIoCheck().doC3();
		}

		void OnButtonC4(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doC4();
		}


		void OnButtonC5(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doC5();
		}

		void OnButtonC6(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doC6();
		}

		void OnButtonC7(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doC7();

		}

		void OnButtonC8(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doC8();
		}

        #endregion


        #region "[D"シャッター"]"

        /// <summary>
        /// ノーマルシャッター
        /// </summary>
        void OnButtonD1(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessD1();
		}


		/// <summary>
		/// サイバーガンのシャッター
		/// </summary>
		void OnButtonD2(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessD2();

		}

		#endregion

		#region "[D3"sleep"]"

		void OnButtonD3(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessD3();
		}

		void OnButtonD4(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessD4();

		}

		void OnButtonD5(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessD5();
		}

		void OnButtonD6(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessD6();
		}

		#endregion


		#region "[BT]"
		/// <summary>
		/// Both Bluetooth buttons are shown but their handlers do nothing.
		/// </summary>
		void OnButtonBluetooth(object sender, EventArgs e)
		{

		}

		void OnButtonBluetoothOK(object sender, EventArgs e)
		{
		}
		#endregion

		#region "[serial]"

		/// <summary>
		/// Each serial step passes its result into activeModelCallback.
		/// </summary>
		void OnButtonG1A(object sender, EventArgs e)
		{
            activeModelCallback(new modTorvemexHardWareIoCheck().doSerialSearchData2());
		}

		void OnButtonG1B(object sender, EventArgs e)
		{
            activeModelCallback(new modTorvemexHardWareIoCheck().doSerialWriteData2());

		}
		void OnButtonG1C(object sender, EventArgs e)
		{
            activeModelCallback(new modTorvemexHardWareIoCheck().doSerialCheckData2());
        }
        #endregion




        #region "[G2][サイバーガンモード / ノーマルモード]"

        /// <summary>
        /// [ノーマルモード]カメラを物理的に 0 度にする
        /// </summary>
        void OnButtonG2A(object sender, EventArgs e)
		{
			// false selects normal mode, which the summary describes as turning the camera to 0
			// degrees; true below selects the 90-degree mode.
			new modTorvemexHardWareIoCheck().doAccessG2( false );
		}


		/// <summary>
		/// [サイバーガンモード]カメラを物理的に 90 度にする
		/// </summary>
		void OnButtonG2B(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doAccessG2 ( true );
		}


		#endregion



		#region "[G3][工場出荷]"

		void OnButtonG3(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().doG3();
		}

		#endregion

		void OnFinish(object sender, EventArgs e)
		{
			// Receives this page, as the B1 and camera checks do.
			new modTorvemexHardWareIoCheck().doFinish(this);
		}

		#region "[再投入の準備]"

		void OnButtonZ(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().setStartReInputExecTry();
		}

		/// <summary>
		/// No button in the layout is wired to this handler.
		/// </summary>
		void OnButtonZ2(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().reInputExec();
		}

		/// <summary>
		/// Wired to the "[format all]" button, which calls reInputClear.
		/// </summary>
		void OnButtonZ3(object sender, EventArgs e)
		{
			new modTorvemexHardWareIoCheck().reInputClear();
		}


		void OnButtonE2(object sender, EventArgs e)
        {
			new modTorvemexHardWareIoCheck().doEasyToWriteFile();
        }


        #endregion
    }
}

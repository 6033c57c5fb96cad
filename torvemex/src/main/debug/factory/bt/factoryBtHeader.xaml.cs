/*
 * Runs a factory debug panel that talks to a device over classic Bluetooth. It connects with the
 * address, name, PIN and RSSI read from the stored jsonBluetooth settings, and sends text commands
 * from button handlers. Replies come back through the BluetoothDelegate callbacks registered with
 * Bluetooth.Delegate. Short replies are decoded as ASCII and added to a scrolling log in the
 * sibling factoryBtCenter view. Longer buffers are parsed as frames of five float channels, which
 * are averaged and plotted on that view's chart. IsDebug is shared between the sensor-log timer
 * and the command buttons, so a button pressed while logging is on turns logging off instead of
 * sending its command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using torvemex.page.setting;
using torvemex.src.main.debug.factory.usb;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.src.main.debug.factory.bt
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class factoryBtHeader : ContentView, BluetoothDelegate
	{
		/// <summary>
		/// Count of points plotted so far. The value 0 marks the baseline pass that plots nothing,
		/// and once it passes 50 the oldest point of each series is dropped.
		/// </summary>
		private int sencerCnt = 0;
		/// <summary>
		/// Number of five-value groups summed into listCICAdd since the last point; a point is
		/// produced when it reaches 2.
		/// </summary>
		private int listCICCnt = 0;
		/// <summary>
		/// True from when sensor logging is switched on in SencerNear until SencerFar or a command
		/// button switches it off.
		/// </summary>
		private bool IsDebug = false;
		private List<string> logList = new List<string>();
		private jsonBluetooth m_param = new jsonBluetooth();
		private BtDeviceParam deviceParam = new BtDeviceParam();
		/// <summary>
		/// Length of the sensor logging run in milliseconds; the alert shows it in seconds (10000 /
		/// 1000 = 10).
		/// </summary>
		private int SENCER_TIME = 10000;
		/// <summary>
		/// Raw channel values from received frames, five per frame, cleared after each batch is
		/// processed.
		/// </summary>
		private List<float> listCIC = new List<float>();
		/// <summary>
		/// Per-channel running sums for the current pair of frames; listCICSave holds the sums of
		/// the previous pair.
		/// </summary>
		private float[] listCICAdd = new float[5];
		private float[] listCICSave = new float[5];
		private List<string> listLog = new List<string>();

		public factoryBtHeader()
		{
			InitializeComponent();
			init();
		}

		private void init()
		{
			initBT();
		}

		private void initBT()
		{
			// Loaded here as well as on connect, so the alert in onConnect can show m_param.Rssi
			// before the first connection.
			m_param = (jsonBluetooth)Json.buf2Json<jsonBluetooth>(Storage.read(e_StoragePath.DOCUMENTS, jsonBluetooth.NAME), null);
			Bluetooth.Delegate(this);
		}

		private void onConnect(object sender, EventArgs e)
		{
			Bluetooth.Delegate(this);
			Task.Run(async () =>
			{
				// The button text serves as the connection state: OnConnectedClassic sets it to
				// "DisConnect" and disconnectBT sets it back to "Connect".
				if (connect.Text.Equals("Connect"))
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Application.Current.MainPage.DisplayAlert("BT", "接続開始(" + m_param.Rssi + ")", "OK");
					});
					connectBT();
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Application.Current.MainPage.DisplayAlert("BT", "切断開始", "OK");
					});
					disconnectBT();
				}
				await Task.Delay(100);
			});
		}

		private void connectBT()
		{
			// Re-read on every connect, so settings saved after this view opened are used.
			m_param = (jsonBluetooth)Json.buf2Json<jsonBluetooth>(Storage.read(e_StoragePath.DOCUMENTS, jsonBluetooth.NAME), null);
			deviceParam.DeviceAdress = m_param.Adress;
			deviceParam.DeviceName = m_param.Name;
			deviceParam.DevicePin = m_param.Pin;
			deviceParam.DeviceRssi = m_param.Rssi;

			Bluetooth.ConnectClassic(deviceParam);
		}

		private void disconnectBT()
		{
			Bluetooth.DisConnectClassic();
			Device.BeginInvokeOnMainThread(() =>
			{
				Application.Current.MainPage.DisplayAlert("BT", "DisConnect", "Finish");
				connect.Text = "Connect";
			});
		}

		private void onClose(object sender, EventArgs e)
		{
			// Disconnects before the modal page is popped on the main thread.
			disconnectBT();

			Task.Run(() =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					this.Navigation.PopModalAsync();
				});
			});
		}

		private void onPairling(object sender, EventArgs e)
		{
			// Pairing needs an address already received over USB by factoryUsb; a null or empty
			// address only shows an alert.
			if (factoryUsb.btAddress != null && !factoryUsb.btAddress.Equals(""))
			{
				settingViewMG.initOverlay(this.Parent.FindByName<AbsoluteLayout>("layout_settingOverlay"));
				addPairing0();
			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Application.Current.MainPage.DisplayAlert("USB", "アドレスが受け取れていない", "OK");
				});
			}
		}

		public void removeOverlay()
		{
			settingViewMG.removeAllOverlay(this.Parent.FindByName<AbsoluteLayout>("layout_settingOverlay"));
		}

		private void onButtonPaiaring(object sender, EventArgs e)
		{
			// Switches the settings header, found two parents up by name, into pairing mode, then
			// shows the same overlay as onPairling.
			this.Parent.Parent.FindByName<page.setting.settingHeader>("class_settingHeader").modePairing();
			settingViewMG.initOverlay(this.Parent.FindByName<AbsoluteLayout>("layout_settingOverlay"));
			addPairing0();
		}
		private void addPairing0()
		{
			// 設定画面の "Bluetooth Paring" と同じペアリング画面を重ねる
			Device.BeginInvokeOnMainThread(() =>
			{
				var centerView = new page.tutorial.tutorialCenter(page.tutorial.tutorialCenter.TYPE_PIARING);
				settingViewMG.addView(this.Parent.FindByName<AbsoluteLayout>("layout_settingOverlay"), centerView, this.Content, "tutorialCenter");
				// Cancelling the pairing screen removes every overlay from the overlay layout, not
				// only this one.
				centerView.OnCancel += () =>
				{
					removeOverlay();
				};
			});
		}
		private void addPairing1()
		{
		}
		private void addPairing2()
		{
		}
		private void addPairing3()
		{
		}
		private void addPairing4()
		{
		}
		private void onCommnd(object sender, EventArgs e)
		{

			// The command is sent first and the raw file bytes follow 100 ms later; the file is
			// read before the task starts.
			string cmd = "mf_fw_update_st binary pr170421.bin 2f6dd6a1137026a84a189b0e61fe67e717d348d8 556052";
			byte[] bin = Storage.read("storage/emulated/0/Download/pr170421.bin");

			Task.Run(async () =>
			{
				Bluetooth.SendCmdClassic(cmd);
				await Task.Delay(100);
				Bluetooth.SendBufferClassic(bin);
			});
		}

		private void onCommndTx(object sender, EventArgs e)
		{
			// Stops the receive thread before the photo transfer sequence in GetPhoto runs.
			Bluetooth.ReadClassicThreadStop();

			if (IsDebug)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Application.Current.MainPage.DisplayAlert("BT", "debug off", "OK");
				});
				Bluetooth.SendCmdClassic("dev_log off");
				IsDebug = false;
			}
			else
			{
				GetPhoto();
			}
		}

		/// <summary>
		/// 接続中の本体から写真を 1 枚取得して保存し、表示する.
		/// </summary>
		private void GetPhoto()
		{
			Task.Run(async () =>
			{
				// 受信スレッドは止めた後も 1 回読むので、それが終わるのを待つ
				await Task.Delay(300);
				var fwProfile = await UtilBt.GetFW2Torvemex();
				// Each transfer step returns null or false when it fails, and the sequence then
				// ends without any message.
				if (fwProfile == null || !await UtilBt.PhotoTransferReady()) return;
				if (await UtilBt.PhotoTransferImageReady(fwProfile["version"]) == null) return;
				var fileheader = await UtilBt.PhotoTransferImageStart();
				if (fileheader == null) return;
				// fileSize holds ASCII digits parsed as an int, so the bytes of "12345" give a
				// length of 12345.
				byte[] photo = await UtilBt.PhotoTransferImage(fileheader["buf"], int.Parse(Encoding.ASCII.GetString(fileheader["fileSize"])));
				if (photo != null)
				{
					PhotoCheck(PhotoTemporarySave(photo));
				}
			});
		}

		private string PhotoTemporarySave(byte[] file)
		{
			// The name comes from the current time in the given format, and the file goes into a
			// factory folder under the pictures storage path.
			var path = Storage.getStoragePath(e_StoragePath.PICTRUES) + "factory/" + Storage.getUniqueName("dd.MMM yyyy aahh:mm.ss") + ".jpg";
			Storage.write(file, path, null, "yyyy:MM:dd HH:mm:ss", false);
			return path;
		}

		private void PhotoCheck(string path)
		{
			Storage.IntentImageEditor(path);
		}

		private void onCommndBlink(object sender, EventArgs e)
		{
			// Starts the receive thread so that the reply reaches OnReciveSuccessClassic.
			Bluetooth.ReadClassicThread();

			// While sensor logging is on, this button turns logging off and does not blink.
			if (IsDebug)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Application.Current.MainPage.DisplayAlert("BT", "debug off", "OK");
				});
				Bluetooth.SendCmdClassic("dev_log off");
				IsDebug = false;
			}
			else
			{
				Bluetooth.SendCmdClassic("dev_blink");
			}
		}

		private void onCommndDate(object sender, EventArgs e)
		{
			Bluetooth.ReadClassicThread();

			if (IsDebug)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Application.Current.MainPage.DisplayAlert("BT", "debug off", "OK");
				});
				Bluetooth.SendCmdClassic("dev_log off");
				IsDebug = false;
			}
			else
			{
				// The reply is handled by the "get_datetime" branch in OnReciveSuccessClassic.
				Bluetooth.SendCmdClassic("get_datetime");
			}
		}

		private void onCommndDebug(object sender, EventArgs e)
		{
			Bluetooth.ReadClassicThread();

			SencerNear();
		}

		private void SencerNear()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// ContinueWith runs after the alert is dismissed, so logging starts, and the
				// SENCER_TIME countdown begins, only after the user presses OK.
				Application.Current.MainPage.DisplayAlert("Sencer", "Torvemexを近づけてください。" + (SENCER_TIME / 1000) + "秒間", "OK").ContinueWith((arg) =>
				{
					Bluetooth.SendCmdClassic("set_log_sensor on");
					IsDebug = true;
					Task.Run(async () =>
					{
						await Task.Delay(SENCER_TIME);
						SencerFar();
					});
				});
			});
		}

		private void SencerFar()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Turns logging off and clears IsDebug, even when a command button has already
				// done so during the run.
				Bluetooth.SendCmdClassic("set_log_sensor off");
				IsDebug = false;
				Device.BeginInvokeOnMainThread(() =>
				{
					Application.Current.MainPage.DisplayAlert("Sencer", "終了", "OK").ContinueWith((arg2) =>
					{
					});
				});
			});
		}

		public void OnPairingBleSucsses(BtDeviceParam deviceBleParam)
		{
		}

		public void OnPairingBleFailure()
		{
		}

		public void OnConnectedBle()
		{
		}

		public void OnConnectFailureBle()
		{
		}

		public void OnDisConnectedBle()
		{
		}

		public void OnDisConnectFailureBle()
		{
		}

		public void OnRecivedBle(byte[] buffer)
		{
		}

		public void OnRecivedFailureBle()
		{
		}

		public void OnScanFinish()
		{
		}

		public void OnConnectedClassic()
		{
			Task.Run(async () =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Application.Current.MainPage.DisplayAlert("BT", "Connect", "Finish");
					connect.Text = "DisConnect";
				});

				// 受信用スレッド開始
				Bluetooth.ReadClassicThread();

				// ステータス取得
				await Task.Delay(1000);
				// Commands are spaced one second apart after the receive thread starts. Their
				// replies are added to the log, and get_status and get_fwinfo get no further
				// handling.
				Bluetooth.SendCmdClassic("dev_log off");
				await Task.Delay(1000);
				Bluetooth.SendCmdClassic("get_status");
				await Task.Delay(1000);
				Bluetooth.SendCmdClassic("get_fwinfo");
			});
		}

		public void OnConnectFailureClassic()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Application.Current.MainPage.DisplayAlert("BT", "Connect", "Error");
			});
		}

		public void OnDisConnectedClassic()
		{
		}

		public void OnDisConnectFailureClassic()
		{
		}

		public void OnReciveSuccessClassic(byte[] buffer)
		{
			var center = this.Parent.FindByName<factoryBtCenter>("center");
			// Buffers under 128 bytes are treated as text replies; larger ones are scanned for
			// binary sensor frames.
			if (buffer.Length < 128)
			{
				string strResp = System.Text.Encoding.GetEncoding("ASCII").GetString(buffer, 0, buffer.Length);
				if (!strResp.Contains("get_status") && !strResp.Contains("get_fwinfo"))
				{
					if (strResp.Contains("get_datetime"))
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							int dst_pos = "get_datetime pass ".Length;
							// This drops the "get_datetime pass " prefix (18 characters) and the
							// last character of the reply; a shorter reply gives no time.
							string time = strResp.Length > dst_pos ? strResp.Substring(dst_pos, strResp.Length - dst_pos - 1) : "";
						});
					}
					else if (strResp.Contains("dev_blink"))
					{
						// led光らせたメッセージを表示
						Device.BeginInvokeOnMainThread(() =>
						{
							Application.Current.MainPage.DisplayAlert("CMD BLINK", "BLKNK", "OK");
						});
					}
				}
				// Every text reply is logged, whether or not one of the branches above matched it.
				AddList(strResp);
			}
			else
			{
				for (int i = 0; i < buffer.Length; i++)
				{
					// A frame starts with 0xAA 0x55, and i + 32 < Length requires at least 33
					// bytes from the marker. The five floats sit at offsets 4, 8, 12, 16 and 20
					// and are read in BitConverter's machine byte order.
					if (i + 32 < buffer.Length && buffer[i] == 0xAA && buffer[i + 1] == 0x55)
					{
						byte[] b1 = new byte[4];
						byte[] b2 = new byte[4];
						byte[] b3 = new byte[4];
						byte[] b4 = new byte[4];
						byte[] b5 = new byte[4];

						Array.Copy(buffer, i + 4, b1, 0, 4);
						Array.Copy(buffer, i + 8, b2, 0, 4);
						Array.Copy(buffer, i + 12, b3, 0, 4);
						Array.Copy(buffer, i + 16, b4, 0, 4);
						Array.Copy(buffer, i + 20, b5, 0, 4);
						var d1 = BitConverter.ToSingle(b1, 0);
						var d2 = BitConverter.ToSingle(b2, 0);
						var d3 = BitConverter.ToSingle(b3, 0);
						var d4 = BitConverter.ToSingle(b4, 0);
						var d5 = BitConverter.ToSingle(b5, 0);

						listCIC.Add(d1);
						listCIC.Add(d2);
						listCIC.Add(d3);
						listCIC.Add(d4);
						listCIC.Add(d5);

						// A single frame (5 values) does nothing, so processing runs on every
						// second frame. With 10 values, j = 0 raises listCICCnt to 1 and j = 1
						// raises it to 2, which emits one point per channel.
						if (listCIC.Count > 5)
						{
							for (int j = 0; j < listCIC.Count / 5; j++)
							{
								listCICCnt++;
								for (int k = 0; k < 5; k++)
								{
									listCICAdd[k] += listCIC[j * 5 + k];
								}
								if (listCICCnt > 1)
								{
									// On the first pair the sums only become the baseline in
									// listCICSave, and no point is plotted.
									if (sencerCnt == 0)
									{
										for (int k = 0; k < 5; k++)
										{
											listCICSave[k] = listCICAdd[k];
											listCICAdd[k] = 0;
										}
									}
									else
									{
										for (int k = 0; k < 5; k++)
										{
											// Plots the previous pair's average minus the current
											// pair's. For example, sums of 6.2 then 6.0 give 6.2/2
											// - 6.0/2 = 0.1 at x = sencerCnt.
											double d = (double)(listCICSave[k] / listCICCnt - listCICAdd[k] / listCICCnt);
											((DataPointSeries)center.lines[k]).Points.Add(new DataPoint(sencerCnt, d));

											listCICSave[k] = listCICAdd[k];
											listCICAdd[k] = 0;
										}
									}

									sencerCnt++;
									listCICCnt = 0;
									for (int l = 0; l < center.lines.Length; l++)
									{
										// After 50 points, each new point removes the oldest one,
										// which keeps a sliding window on the chart.
										if (sencerCnt > 50 && ((DataPointSeries)center.lines[l]).Points.Count > 0)
										{
											((DataPointSeries)center.lines[l]).Points.RemoveAt(0);
										}
									}
								}
							}
							listCIC.Clear();
						}
					}
				}
				//グラフに反映
				Device.BeginInvokeOnMainThread(() =>
				{
					// The chart is redrawn once per buffer on the main thread, after all frames in
					// it have been processed.
					center.model.InvalidatePlot(true);
				});
			}
			buffer = null;
		}

		private void AddList(string text)
		{
			// Walks the named view tree center → stack → logList → list to reach the log's
			// StackLayout.
			var center = this.Parent.FindByName<factoryBtCenter>("center");
			var layout_stack = (center.Content).FindByName<AbsoluteLayout>("stack");
			var logList = layout_stack.FindByName<ScrollView>("logList");
			var list = logList.FindByName<StackLayout>("list");
			var sliderLabel = layout_stack.FindByName<Label>("sliderLabel");

			Device.BeginInvokeOnMainThread(() =>
			{
				listLog.Add(text);
				// Once more than ten labels exist, no new labels are made. The existing labels are
				// refilled from listLog after its oldest entry, and that entry is dropped, so the
				// log scrolls text through a fixed set of labels.
				if (list.Children.Count > 10)
				{
					// Labels are added until there are 11. Then listLog holds 12 entries, so label
					// i shows entry i + 1, the first entry is dropped, and listLog goes back to 11
					// entries, one per label.
					for (int i = 0; i < list.Children.Count; i++)
					{
						((Label)list.Children[i]).Text = listLog[i + 1];
					}
					listLog.RemoveAt(0);
				}
				else
				{
					Label label = new Label();
					label.Text = text;
					label.FontSize = 12;
					label.HeightRequest = 14;
					label.TextColor = Color.Black;
					label.VerticalTextAlignment = TextAlignment.Center;
					label.HorizontalTextAlignment = TextAlignment.Start;
					list.Children.Add(label);
				}
				
			});
		}

		public void OnRecivedFailureClassic()
		{
		}

		public void OnScanBleFinish()
		{
		}
	}
}

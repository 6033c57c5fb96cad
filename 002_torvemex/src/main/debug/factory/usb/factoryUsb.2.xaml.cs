using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using test;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Plugin.Geolocator;
using OxyPlot.Axes;
using OxyPlot.Series;


namespace torvemex.src.main.debug.factory.usb
{
	#pragma warning disable 618
	public partial class factoryUsb: ContentView
	{	

		void OnButtonG3(object sender, EventArgs e) {

			// Orange marks the sequence as running until it is set to gray near the end.
			Device.BeginInvokeOnMainThread(() =>
				((Button)sender).BackgroundColor = Color.Orange
			);

			Task.Run(async () => {
				//フォーマット
				SendCmd_Check("format", (Button)sender);
				// The two-second gaps space out format, init_config and reboot, because
				// SendCmd_Check returns before its own check has run.
				await Task.Delay(2000);
				SendCmd_Check("init_config", (Button)sender);
				await Task.Delay(2000);


				Device.BeginInvokeOnMainThread(() =>
					((Button)sender).BackgroundColor = Color.Gray
				);
				// The button is already gray before reboot is sent, and the reply to reboot can
				// still turn it red or dark gray afterwards.
				SendCmd_Check("reboot", (Button)sender);
				Device.BeginInvokeOnMainThread(new Action(() => {
					App.Current.MainPage.DisplayAlert("USB", "Torvemexが再起動されます。", "OK").ContinueWith((arg) =>
						 Device.BeginInvokeOnMainThread(() =>
												((Button)sender).BackgroundColor = Color.Gray
											)
					);
				}));
			});

        }
        //リセットボタン
        void OnButtonZ(object sender, EventArgs e)
        {
            Task.Run(async () => {
                //ユーザデバックファイルだけ消して再起動
                Usb.SendCmd("mf_file_remove BC_DEBUG.CFG");
                await Task.Delay(2000);

                //ディスク再起動
                Usb.SendCmd("reboot dev macnilby32");
                await Task.Delay(2000);

                Usb.SendCmd("dev_reboot");
                await Task.Delay(2000);

                // The alert is shown no matter how the device replied. The operator has to unplug
                // and reconnect the device.
                Device.BeginInvokeOnMainThread(new Action(() => {
                    App.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。抜き差ししてください。", "OK");
                }));
            });

        }

        //フォーマットボタン
        void OnButtonZ2(object sender, EventArgs e)
        {
            Task.Run(async () => {
                SendCmd_Check("mf_format all", (Button)sender);
                await Task.Delay(2000);
                Device.BeginInvokeOnMainThread(new Action(() => {
                    App.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。抜き差ししてください。", "OK");
                }));
            });
        }

        //ユーザファイルフォーマット
        void OnButtonZ3(object sender, EventArgs e) {
			sendcmd ("format all");
		}

        //ファクトリーフォーマット
        void OnButtonZ4(object sender, EventArgs e)
        {
            Task.Run(async () => {
                SendCmd_Check("mf_format all", (Button)sender);
                await Task.Delay(2000);
            });

        }

        /// <summary>
        /// Waits one second after sending and then shows the raw ASCII reply in an alert, without
        /// judging pass or fail.
        /// </summary>
        private void sendcmd(string cmd) {

			Task.Run(async () => {
				Usb.SendCmd(cmd);
				await Task.Delay(1000);
				byte[] buf = Usb.Read();
				string rec = Encoding.GetEncoding("ASCII").GetString(buf, 0, buf.Length);
				Device.BeginInvokeOnMainThread(new Action(() => {
					App.Current.MainPage.DisplayAlert("USB", rec, "OK");
				}));
			});
		}

		/// <summary>
		/// Runs the command on a worker thread and returns at once, so callers that await
		/// Task.Delay after it are spacing out commands, not waiting for this check to finish.
		/// checkIndex -1 means the result is not logged.
		/// </summary>
		private void SendCmd_Check(string cmd,Button btn,int checkIndex = -1) {
			// The slot is written as pass before the command runs and is overwritten with the real
			// result when the check ends.
			TempLog(checkIndex,true);
			int Pass= 0;
			Task.Run(() => {

				Device.BeginInvokeOnMainThread(() => {
					btn.BackgroundColor = Color.Orange;
				});

				Usb.SendCmd(cmd);
                // The loop runs only once, so PassCheck reads the response a single time with no
                // retry.
                for (int i = 0; i < 1; i++)
                {
                    Pass = PassCheck();
                    // Only result 0 colours the button as passed; 1 (fail), 2 (empty reply) and -1
                    // (no match or read error) all show red.
                    if (Pass == 0 || Pass == 2)
                    {
                        break;
                    }
                }
                BackColor (Pass==0, btn);

				var encoder = Encoding.GetEncoding("ASCII");
				if (Pass==0) {
					// The encoded bytes are discarded, so this branch only serves to record the
					// result through TempLog.
					encoder.GetBytes (cmd + ":PASS,");
					TempLog (checkIndex,true);
				} else {
					encoder.GetBytes (cmd + ":fail,");
					TempLog (checkIndex,false);
				}
			});
		}

		//EEPROMのパスチェック
		private int PassCheck() {
			try {
				byte[] buf = Usb.Read();
				string rec = Encoding.GetEncoding("ASCII").GetString(buf, 0, buf.Length);

				if ((rec.Contains ("pass"))||(rec.Contains ("SDRAM test all OK"))) {
					return 0;
				} else if (rec.Contains ("fail")) {
					return 1;
				} else if (rec.Equals("")) {
					return 2;
				}
			} catch (Exception) {
			}
			return -1;
		}

		private void BatCheck(Button btn)
        {
			Task.Run(() => {
                Device.BeginInvokeOnMainThread(() => {
                    btn.BackgroundColor = Color.Orange;
                });

                bool pass = false;
				//パスを確認
				Usb.SendCmd("mf_test_fg");
				byte[] buf = Usb.Read();
				string rec = Encoding.GetEncoding("ASCII").GetString(buf, 0, buf.Length);
				Debug.WriteLine(rec);
				System.Text.RegularExpressions.MatchCollection matchResult = RegExpUtil.Singleton.Matches(RegExpUtil.Pattern, rec);
				Debug.WriteLine("count :"+matchResult.Count);

				// Every pass of this loop reads only the first match, so the verdict depends on
				// that match alone. With one or more matches, pass is true when groups 3 to 6 all
				// lie in 0..200. With no matches, pass stays false.
				for (int i = 0; i< matchResult.Count; i++)
				{
                    int min = 0;
                    int max = 200;
                    string ps2 = matchResult[0].Groups[3].Value;
                    // int.Parse throws on a non-numeric group, and nothing inside this task
                    // catches the exception.
                    int res2 = int.Parse(ps2);

                    string ps3 = matchResult[0].Groups[4].Value;
                    int res3 = int.Parse(ps3);

                    string ps4 = matchResult[0].Groups[5].Value;
                    int res4 = int.Parse(ps4);


                    string ps5 = matchResult[0].Groups[6].Value;
                    int res5 = int.Parse(ps5);

                    if ((res2 < min || res2 > max) ||
                       (res3 < min || res3 > max) ||
                       (res4 < min || res4 > max) ||
                       (res5 < min || res5 > max))
                    {

                    }
                    else
                    {
                        pass = true;
                    }
				}

				Device.BeginInvokeOnMainThread(new Action(() =>
				{
					TableSection table = new TableSection("バッテリーチェック");
                    // The table lists group 1 of every match, even though only the first match is
                    // checked.
                    for (int i = 0; i < matchResult.Count; i++)
                    {
                        table.Add(new TextCell { Text = matchResult[i].Groups[1] + "" });
                    }
					var root = new TableRoot ();
					root.Add(table);
					var dialog = new ContentPage{ Content = new TableView{ Root = root } };
					App.Current.MainPage.Navigation.PushAsync(dialog);
				}));
                // This is queued after the table page is pushed, so the colour changes once the
                // result page is already open.
                BackColor(pass, btn);
            });
		}

        /// <summary>
        /// SDRAMテスト
        /// </summary>
        /// <param name="btn">Button.</param>
        private void SdramCheck(Button btn)
        {
            Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btn.BackgroundColor = Color.Orange;
                });

                string cmd = "mf_test_sdram";
                int pass = 0;

                Usb.SendCmd(cmd);

                //Waitでボタンロックになる
                for (int i = 0; i < 1; i++)
                {
                    pass = PassCheck();
                    if (pass == 0 || pass == 2)
                    {
                        break;
                    }
                }
                BackColor(pass == 0, btn);
                var encoder = Encoding.GetEncoding("ASCII");
                if (pass == 0)
                {
                    encoder.GetBytes(cmd + "PASS,");
                }
                else
                {
                    encoder.GetBytes(cmd + "fail,");
                }
            });
        }

        /// <summary>
        /// テストボタンの背景色処理
        /// </summary>
        /// <param name="flg">If set to <c>true</c> flg.</param>
        /// <param name="btn">Button.</param>
        private void BackColor(bool flg, Button btn)
        {
			Device.BeginInvokeOnMainThread(() =>{
				if (flg) {
					btn.BackgroundColor = Color.DarkGray;
				} else {
					btn.BackgroundColor = Color.Red;
				}

			});
		}

		/// <summary>
		/// Clears CheckColum and loads any saved log so an interrupted run can resume. When no log
		/// file exists, a fresh JsonLog is created and a notice is shown. When one exists, its
		/// address is restored and the buttons are recoloured to show the tests already passed.
		/// </summary>
		private void InitLogh() {

			for (int i = 0; i < CheckColum.Length; i++) {
				CheckColum [i] = "";
			}
			jsonLog = (JsonLog)Json.buf2Json <JsonLog> (Storage.read (e_StoragePath.DOCUMENTS, JsonLog.NAME), null);
			if (jsonLog == null) {
				jsonLog = new JsonLog ();
				Device.BeginInvokeOnMainThread(new Action(() => {
					App.Current.MainPage.DisplayAlert("USB", "ログ作成", "OK");
				}));
			} else {
				btAddress = jsonLog.address;
				BtnPass ();

				Device.BeginInvokeOnMainThread(new Action(() => {
					TORVEMEX_ID.Text = jsonLog.uid;
					TORVEMEX_BT.Text = jsonLog.address;
				}));
			}
		}

		/// <summary>
		/// An index of -1 skips logging. Otherwise the slot holds "&lt;index&gt;:pass" or
		/// "&lt;index&gt;:fail", and BtnPass later looks for the substring "pass" in it.
		/// </summary>
		private void TempLog (int index,bool pass) {
			if (index == -1) {
				return;
			}
			if (pass) {
				jsonLog.Check [index] = (index + ":pass");
			} else {
				jsonLog.Check [index] = (index + ":fail");
			}
			SaveLog ();
		}

        /// <summary>
        /// Appends the JSON log and then a newline to FACTORY_LOG.txt, so each finished device adds
        /// one entry. It then deletes the resume file so the next start begins a new log.
        /// </summary>
        private void FinishLog ()
		{
			var data = "\n";
			byte[] writeByte = System.Text.Encoding.GetEncoding("ASCII").GetBytes(data);

			Storage.WriteStream (Json.json2Buf (jsonLog), e_StoragePath.DOCUMENTS, "FACTORY_LOG.txt");

			Storage.WriteStream(writeByte,e_StoragePath.DOCUMENTS,"FACTORY_LOG.txt");
          
			Storage.delete (e_StoragePath.DOCUMENTS, JsonLog.NAME);
			Device.BeginInvokeOnMainThread(new Action(() => {
				App.Current.MainPage.DisplayAlert("USB", jsonLog.sn+":ログ保存完了", "OK");
			}));
		}

		/// <summary>
		/// Nothing is saved while device is empty. Otherwise the log is written both to the resume
		/// file and to a per-device copy under Devices/.
		/// </summary>
		private void SaveLog() {
	      
			if (!jsonLog.device.Equals ("")) {
				Storage.write (Json.json2Buf (jsonLog), e_StoragePath.DOCUMENTS, JsonLog.NAME);
				Storage.write (Json.json2Buf (jsonLog), Storage.getStoragePath (e_StoragePath.DOCUMENTS) + "Devices/" + jsonLog.device + ".txt", null);
			}
		}

#pragma warning restore 618
		public void OnCameraBarCode (string value){
		}

		/// <summary>
		/// Null slots are replaced with "" first, so the Contains calls below cannot throw on
		/// entries missing from an older or partial log. Every button is reset to white before the
		/// passed ones are greyed.
		/// </summary>
		private void BtnPass() {

			Device.BeginInvokeOnMainThread(new Action(() =>
            {
				for (int i = 0; i < jsonLog.Check.Length; i++) {
					if (jsonLog.Check[i] == null) {
						jsonLog.Check [i] = "";
					}
				}


				loginit.BackgroundColor = Color.White;
				init.BackgroundColor = Color.White;
				A0A.BackgroundColor = Color.White;
				A0B.BackgroundColor = Color.White;
				A1.BackgroundColor = Color.White;
				A2.BackgroundColor = Color.White;
				A3.BackgroundColor = Color.White;
				A4.BackgroundColor = Color.White;
				A5.BackgroundColor = Color.White;
				A6.BackgroundColor = Color.White;
				A7.BackgroundColor = Color.White;
				B1.BackgroundColor = Color.White;
				B2.BackgroundColor = Color.White;
				B3.BackgroundColor = Color.White;
				C1.BackgroundColor = Color.White;
				C2.BackgroundColor = Color.White;
				C3.BackgroundColor = Color.White;
				C4.BackgroundColor = Color.White;
				C5.BackgroundColor = Color.White;
				C6.BackgroundColor = Color.White;
				C7.BackgroundColor = Color.White;
				C8.BackgroundColor = Color.White;
				D1.BackgroundColor = Color.White;
				D2.BackgroundColor = Color.White;
				D3.BackgroundColor = Color.White;
				D4.BackgroundColor = Color.White;
				D5.BackgroundColor = Color.White;
				D6.BackgroundColor = Color.White;
				F1.BackgroundColor = Color.White;
				F2.BackgroundColor = Color.White;
				barcode.BackgroundColor = Color.White;
				barcodeWrite.BackgroundColor = Color.White;
				barcodeCheck.BackgroundColor = Color.White;
				G2A.BackgroundColor = Color.White;
				G2B.BackgroundColor = Color.White;
				G3.BackgroundColor = Color.White;
				logEnd.BackgroundColor = Color.White;

				// Slot 49 belongs to the init button, so Check must hold at least 50 entries.
				if (jsonLog.Check[49].Contains ("pass")) {
					init.BackgroundColor = Color.Gray;
				}
				// A single slot covers both A0A and A0B.
				if (jsonLog.Check[0].Contains ("pass")) {
					A0A.BackgroundColor = Color.Gray;
					A0B.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [1].Contains ("pass")) {
					A1.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [2].Contains ("pass")) {
					A2.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [3].Contains ("pass")) {
					A3.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [4].Contains ("pass")) {
					A4.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [5].Contains ("pass")) {
					A5.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [6].Contains ("pass")) {
					A6.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [7].Contains ("pass")) {
					A7.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [8].Contains ("pass")) {
					B1.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [9].Contains ("pass")) {
					B2.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [10].Contains ("pass")) {
					B3.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [11].Contains ("pass")) {
					C1.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [12].Contains ("pass")) {
					C2.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [13].Contains ("pass")) {
					C3.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [14].Contains ("pass")) {
					C4.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [15].Contains ("pass")) {
					C5.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [16].Contains ("pass")) {
					C6.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [17].Contains ("pass")) {
					C7.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [18].Contains ("pass")) {
					C8.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [19].Contains ("pass")) {
					D1.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [20].Contains ("pass")) {
					D2.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [21].Contains ("pass")) {
					D3.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [22].Contains ("pass")) {
					D4.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [23].Contains ("pass")) {
					D5.BackgroundColor = Color.Gray;
				}
				if (jsonLog.Check [24].Contains ("pass")) {
					D6.BackgroundColor = Color.Gray;
				}
				// F1 and F2 follow slot 24, the same slot as D6.
				if (jsonLog.Check [24].Contains ("pass")) {
					F1.BackgroundColor = Color.Gray;
					F2.BackgroundColor = Color.Gray;
				}

				if (jsonLog.Check [29].Contains ("pass")) {
					barcode.BackgroundColor = Color.Gray;
					barcodeWrite.BackgroundColor = Color.Gray;
				}

				// Slots 30 and 31 select which of G2A and G2B is highlighted. If both have passed,
				// slot 31 is applied last and wins.
				if (jsonLog.Check [30].Contains ("pass")) {
					G2A.BackgroundColor = Color.Gray;
					G2B.BackgroundColor = Color.DeepSkyBlue;
				}

				if (jsonLog.Check [31].Contains ("pass")) {
					G2A.BackgroundColor = Color.DeepSkyBlue;
					G2B.BackgroundColor = Color.Gray;
				}

				if (jsonLog.Check [32].Contains ("pass")) {
					G3.BackgroundColor = Color.Gray;
				}
				
            }));

		}


    }
}

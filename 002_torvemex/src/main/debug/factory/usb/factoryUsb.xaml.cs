using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace torvemex.src.main.debug.factory.usb
{
    public partial class factoryUsb : ContentView
    {
        public factoryUsb()
        {
            InitializeComponent();

            BarCodeRecieve();
        }

        //Webログ用
        JsonLog jsonLog = new JsonLog();


        //ログ初期化
        void OnLogInit(object sender, EventArgs e)
        {
            // The order here is USB setup, then log reset, then choosing the skip buttons.
            // InitLogh runs after the USB setup.
            Usb.init();   //USB初期化
            InitLogh();   //ログ初期化
            BtnPass();    //スキップボタンの決定

            //ボタン点灯
            ((Button)sender).BackgroundColor = Color.Gray;
        }

        void OnButtonFormat(object sender, EventArgs e)
        {
            ((Button)sender).BackgroundColor = Color.Orange;

            //USB認識
            List<string> disk = Usb.GetDeviceList();

            //ファイル読み込み
            byte[] dfu = Storage.read("storage/emulated/0/Download/BT121_FW.dfu");
            byte[] bin = Storage.read("storage/emulated/0/Download/BT121_FW.bin");

            // Both firmware images must read back with data before anything is written. An empty
            // file stops the whole sequence, so the disk is never left with only one of the pair.
            if (dfu.Length == 0 || bin.Length == 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("USB", "dfu,bin読み込み失敗。", "OK");
                    ((Button)sender).BackgroundColor = Color.DarkGray;
                });
                return;
            }

            //フォーマット

            if (disk.Count == 1)
            {
                // The writes are nested so each file is written only if the previous one
                // succeeded: dfu, then bin, then an empty BC_NVRAM.CFG. If a later write fails,
                // the files already written stay on the disk and no alert or colour change
                // follows.
                if (Storage.write(dfu, disk[0] + @"/BT121_FW.dfu"))
                {
                    if (Storage.write(bin, disk[0] + @"/BT121_FW.bin"))
                    {
                        if (Storage.write(new byte[0], disk[0] + @"/BC_NVRAM.CFG"))
                        {
                            //dfu ファイル書込み確認
                            byte[] dfu_ = Storage.read(disk[0] + @"/BT121_FW.dfu");

                            //bin ファイル書込み確認
                            byte[] bin_ = Storage.read(disk[0] + @"/BT121_FW.bin");

                            // Both files are read back from the device disk. A null result and a
                            // zero-length result are both treated as a failed write.
                            if (dfu_ == null || bin_ == null)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Application.Current.MainPage.DisplayAlert("USB", "ファイルの書き込み失敗", "OK");
                                    ((Button)sender).BackgroundColor = Color.Red;

                                });
                                return;
                            }

                            if (dfu_.Length == 0 || bin_.Length == 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Application.Current.MainPage.DisplayAlert("USB", "ファイルの書き込み失敗", "OK");
                                    ((Button)sender).BackgroundColor = Color.Red;

                                });
                                return;
                            }

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // The second alert is chained after the first is dismissed, and
                                // each alert is marshalled back to the main thread because
                                // ContinueWith may run on a pool thread. The FORMAT result is
                                // logged only on this path.
                                Application.Current.MainPage.DisplayAlert("USB", "ファイル書き込み完了", "OK").ContinueWith(
                                    arg =>
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Application.Current.MainPage.DisplayAlert("USB", "USBからTorvemexを抜いてください。Torvemexを再起動してください", "OK");
                                            ((Button)sender).BackgroundColor = Color.DarkGray;

                                            TempLog(Log.FORMAT, true);

                                        });
                                    });
                            });
                            return;
                        }
                    }
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。", "OK");
                    ((Button)sender).BackgroundColor = Color.Red;

                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。", "OK");
                ((Button)sender).BackgroundColor = Color.Red;

            }
        }

        void OnButton0A(object sender, EventArgs e)
        {
            ((Button)sender).BackgroundColor = Color.Orange;

            //USB認識
            List<string> disk = Usb.GetDeviceList();

            if (disk.Count == 1)
            {
                // An empty BC_DEBUG.CFG is written to the device disk, and E1 later removes that
                // same file by command before rebooting.
                if (Storage.write(new byte[0], disk[0] + @"/BC_DEBUG.CFG"))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("USB", "ファイル書き込み完了", "OK").ContinueWith(
                            arg =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Application.Current.MainPage.DisplayAlert("USB", "USBからTorvemexを抜いてください。Torvemexを再起動してください", "OK");
                                    ((Button)sender).BackgroundColor = Color.DarkGray;

                                });
                            });
                    });
                    return;
                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。", "OK");
                ((Button)sender).BackgroundColor = Color.Red;

            }

        }

        void OnButton0B(object sender, EventArgs e)
        {

            string address_n = "";

            Device.BeginInvokeOnMainThread(() =>
            {
                ((Button)sender).BackgroundColor = Color.Orange;
            });

            Task.Run(async () =>
            {

                // The switch to 1-bit mode must come before the check, and the 2-second delay
                // gives the device time to answer before polling starts.
                Usb.SendCmd("dev_sd_rate 1");   //1bitモードに変更
                await Task.Delay(2 * 1000);

                //SDカードチェック
                int so = 0;
                // The SD check polls the USB reply up to 20 times at 100 ms each, so it gives up
                // after about 2 seconds on top of the 2-second settle delay. One read containing
                // "pass" or "SDRAM test all OK" ends the loop with so = 1. Otherwise so stays 2,
                // or stays 0 if the loop never runs.
                for (int i = 0; i < 20; i++)
                {
                    await Task.Delay(100 * 1);

                    byte[] result = Usb.Read();

                    string res = System.Text.Encoding.GetEncoding("ASCII").GetString(result, 0, result.Length);

                    if (res.Contains("pass") || res.Contains("SDRAM test all OK"))
                    {
                        so = 1;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage.DisplayAlert("USB", res, "OK").ContinueWith(
                                arg =>
                                {
                                    return;
                                });
                        });

                        break;
                    }
                    else
                    {
                        so = 2;
                    }
                    //SD1bit変更完了？

                }

                if (so == 1)
                {

                    //uid
                    Usb.SendCmd("get_uid");   //uid取得

                    await Task.Delay(100 * 1);

                    byte[] cmdU = Usb.Read();

                    // The UID is stored exactly as received, including any trailing line
                    // characters, and it is shown on screen as is.
                    jsonLog.uid = System.Text.Encoding.GetEncoding("ASCII").GetString(cmdU, 0, cmdU.Length);

                    await Task.Delay(100 * 1);

                    //address
                    Usb.SendCmd("get_btaddr");   //BTaddress取得

                    await Task.Delay(100 * 1);

                    byte[] cmd = Usb.Read();

                    string address = System.Text.Encoding.GetEncoding("ASCII").GetString(cmd, 0, cmd.Length);

                    await Task.Delay(100 * 1);

                    string[] fin = address.Split(' ');
                    string[] fin2 = address.Split(':');
                    // The reply from get_btaddr is split on spaces, and the second field with its
                    // last character dropped becomes the address. A reply with no space throws
                    // here, and the exception ends the task before any pass or fail colour is set.
                    address_n = fin[1].Substring(0,fin[1].Length-1);

                    //webログ
                    jsonLog.address = address_n;
                    jsonLog.device = address_n;
                    // The same address fills address, device and btAddress before SaveLog runs, so
                    // the saved log already holds the values shown on screen.
                    btAddress = address_n;
                    SaveLog();


                    BackColor(true,(Button)sender);   
                    TempLog(Log.UID_BT, true);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        TORVEMEX_ID.Text = jsonLog.uid;
                        TORVEMEX_BT.Text = jsonLog.address;
                    });

                    return;
                }
                else
                {
                    BackColor(false, (Button)sender);
                    TempLog(Log.UID_BT, false);
                }

            });

         }

        //SDRAMチェック
        void OnButton1(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage.DisplayAlert("USB","テスト完了まで10~20秒ほどかかります。", "OK");
            });

            SdramCheck((Button)sender);

        }


        //センサー確認
        void OnButton2(object sender, EventArgs e)
        {
            SendCmd_Check("dev_camera_get_exposure", (Button)sender, Log.SENSOR);
        }

        //人感センサー
        void OnButton3(object sender, EventArgs e)
        {
             // The PIR check counts nonzero bytes in a single read taken 10 ms after sensor
             // logging is turned on. More than 10 nonzero bytes counts as a pass.
             Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Button)sender).BackgroundColor = Color.Orange;
                });

                int checkCnt = 0;

                Usb.SendCmd("set_log_sensor on");

                await Task.Delay(10 * 1);

                foreach (byte b in Usb.Read())
                {
                    if (b != 0) checkCnt++;
                }

                Usb.SendCmd("set_log_sensor off");
                // This read takes the reply to "off", so it is not left in the buffer for the next
                // command's read.
                Usb.Read();

                if (checkCnt > 10)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ((Button)sender).BackgroundColor = Color.DarkGray;

                        TempLog(Log.PIR, true);
                    });
                }

                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ((Button)sender).BackgroundColor = Color.Red;

                        TempLog(Log.PIR, false);
                    });
                }

            });
         }

        //BLメモリ
        void OnButton4(object sender, EventArgs e)
        {
            SendCmd_Check("mf_get_pmic_reg 1", (Button)sender, Log.BLM_4);
        }

        //BLメモリ
        void OnButton5(object sender, EventArgs e)
        {
            SendCmd_Check("dev_gasguage_get_reg A", (Button)sender, Log.BLM_5);
        }

        //加速度センサー
        void OnButton6(object sender, EventArgs e)
        {
            SendCmd_Check("mf_set_model cybergun", (Button)sender, Log.ACC);
        }

        //通信確認
        void OnButton7(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Button)sender).BackgroundColor = Color.Orange;


                    ((Button)sender).BackgroundColor = Color.DarkGray;
                    // No command is sent to the device here. The button turns orange and then dark
                    // gray in the same main-thread block, and the PING result is logged as passed.
                    TempLog(Log.PING, true);
                    Application.Current.MainPage.DisplayAlert("ping", "通信できました。", "OK");
                });

            });
        }
        //バッテリーチェック
        void OnButtonB1(object sender, EventArgs e)
        {
            BatCheck((Button)sender);

        }
        //充電停止
        void OnButtonB2(object sender, EventArgs e)
        {

            SendCmd_Check("dev_pmic_set_charger off", (Button)sender, Log.CHARGE);
        }
        //再起動
        void OnButtonB3(object sender, EventArgs e)
        {    
            Usb.SendCmd("reboot dev PLACEHOLDER_PASSWORD");

            TempLog(Log.REBOOT, true);
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Button)sender).BackgroundColor = Color.Gray;

                Application.Current.MainPage.DisplayAlert("USB", "Torvemexが再起動されます。", "OK");

            });
        }
        
        //赤色LED
        void OnButtonC1(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led red", (Button)sender, Log.RED);
            
        }
        //緑LED
        void OnButtonC2(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led green", (Button)sender, Log.GREEN);
        }
        //青LED
        void OnButtonC3(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led blue", (Button)sender, Log.BLUE);

        }
        //水LED
        void OnButtonC4(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led cyan", (Button)sender, Log.CYAN);
        }
        //黄LED
        void OnButtonC5(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led yellow", (Button)sender, Log.YELLOW);

        }
        //紅LED
        void OnButtonC6(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led purple", (Button)sender, Log.PURPLE);
        }
        //白LED
        void OnButtonC7(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led white", (Button)sender, Log.WHITE);
        }
        //LEDオフ
        void OnButtonC8(object sender, EventArgs e)
        {
            SendCmd_Check("dev_test_led off", (Button)sender, Log.LED_OFF);
        }

        //本体サウンド通常ボイス
        void OnButtonD1(object sender, EventArgs e)
        {
            SendCmd_Check("dev_make_sound normal shutter", (Button)sender, Log.NORMAR_ELSE);
        }
        //cybergunボイス
        void OnButtonD2(object sender, EventArgs e)
        {
            SendCmd_Check("dev_make_sound cybergun shutter", (Button)sender, Log.CYBERGUN_SHUTTER);
        }

        void OnButtonD3(object sender, EventArgs e)
        {
            SendCmd_Check("dev_make_sound cybergun nsleep", (Button)sender, Log.CYBERGUN_NSLEEP);
        }

        void OnButtonD4(object sender, EventArgs e)
        {

            SendCmd_Check("dev_make_sound cybergun sleep", (Button)sender, Log.SLEEP);
        }

        void OnButtonD5(object sender, EventArgs e)
        {

            SendCmd_Check("dev_make_sound cybergun error", (Button)sender, Log.CYBERGUN_ERROR);
        }
        //　cybergun 起動
        void OnButtonD6(object sender, EventArgs e)
        {

            SendCmd_Check("dev_make_sound cybergun boot", (Button)sender, Log.CYBERGUN_BOOT);
        }

        //リカバリ実行
        void OnButtonE1(object sender, EventArgs e)
        {

            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Button)sender).BackgroundColor = Color.Orange;
                });

                Usb.SendCmd("mf_file_remove BC_DEBUG.CFG");

                // The 2-second gap lets the file removal finish before the reboot command is sent.
                await Task.Delay(2 * 1000);

                Usb.SendCmd("reboot dev PLACEHOLDER_PASSWORD");

                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("USB", "USBからTorvemexを抜いて電源を入れてください。", "OK");
                    ((Button)sender).BackgroundColor = Color.DarkGray;

                    TempLog(Log.REVOCERY_EXEC, true);
                });
            });

          }

        //USB確認
        void OnButtonE2(object sender, EventArgs e)
        {


            List<string> disk = Usb.GetDeviceList();


            if (disk.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Button)sender).BackgroundColor = Color.Orange;

                });


                // Only the orange colour is set when exactly one disk is found. Nothing is logged
                // on success.
                Device.BeginInvokeOnMainThread(() =>
                {
                });

                return;
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。抜き差ししてください。", "OK");
                ((Button)sender).BackgroundColor = Color.Red;

                TempLog(Log.REVOCERY_CHECK, false);
            }


        }

        //BT確認
        void OnButtonBluetooth(object sender, EventArgs e)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                this.Content.Navigation.PushModalAsync(new NavigationPage(new torvemex.src.main.debug.factory.bt.factoryBtPage())).ContinueWith(
                    arg =>
                    {
                    });
            });

        }

        //bt到達OK
        void OnButtonBluetoothOK(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                //ボタン点灯
                ((Button)sender).BackgroundColor = Color.Gray;
                // Confirming Bluetooth reachability also greys F1.
                F1.BackgroundColor = Color.Gray;
                TempLog(Log.BLUETOOTH, true);

            });
        }


        //完了
        void OnFinish(object sender, EventArgs e)
        {

            //Web Log
            FinishLog();

            ((Button)sender).BackgroundColor = Color.Gray;

        }

        //バーコード修正
        void OnButtonG0(object sender, EventArgs e)
        {
            List<string> disk = Usb.GetDeviceList();

            if (disk.Count == 1)
            {
                if (Storage.write(new byte[0], disk[0] + @"/BC_DEBUG.CFG"))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("USB", "ファイル削除完了", "OK").ContinueWith(
                            arg =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Application.Current.MainPage.DisplayAlert("USB", "USBからTorvemexを抜いてください。", "OK");
                                    ((Button)sender).BackgroundColor = Color.DarkGray;
                                });
                            });
                    });
                    return;
                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。抜き差ししてください。", "OK");
                ((Button)sender).BackgroundColor = Color.Red;
            }
        }


        //バーコードリーダーオン
        void OnButtonG1A(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CameraBarCode.IsVisible = true;
                CameraBarCode.IsEnabled = true;

            });
            // Clearing the serial number re-arms BarCodeRecieve, which accepts a scan only while
            // sn is empty and the camera is visible. The SERIALNUMBER step is marked failed until
            // a new code arrives.
            jsonLog.sn = "";
            TempLog(Log.SERIALNUMBER, false);
        }

        //バーコード書き込み
        void OnButtonG1B(object sender, EventArgs e)
        {
            // The serial number is written only after a scan has filled sn. Pressing this button
            // with sn empty does nothing.
            if (!jsonLog.sn.Equals(""))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // This overload takes no Log value. The SERIALNUMBER result is logged
                    // separately, right after the command is queued.
                    SendCmd_Check("mf_set_serial " + jsonLog.sn, (Button)sender);
                });
                TempLog(Log.SERIALNUMBER, true);

            }
        }

        //バーコード修正
        void OnButtonG1C(object sender, EventArgs e)
        {
            sendcmd("mf_get_serial");
            barcodeCheck.BackgroundColor = Color.Gray;

        }

        void BarCodeRecieve()
        {
            // Only the first scan after arming is taken. The camera is hidden on the main thread,
            // but sn is set right away, so later callbacks fall into the else branch, which only
            // resets the three button colours.
            CameraBarCode.OnCameraBarCodeValue += (value) =>
            {
                if (jsonLog.sn.Equals("") && CameraBarCode.IsVisible)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        barcode.BackgroundColor = Color.Gray;
                        barcodeWrite.Text = "[" + value + "]書き込み";
                        CameraBarCode.IsVisible = false;
                        CameraBarCode.IsEnabled = false;
                        TempLog(Log.SERIALNUMBER, true);

                    });
                    // sn is assigned outside the main-thread block, so SaveLog sees the new value
                    // even if the UI update has not run yet.
                    jsonLog.sn = value;
                    SaveLog();

                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        barcode.BackgroundColor = Color.White;
                        barcodeWrite.BackgroundColor = Color.White;
                        barcodeCheck.BackgroundColor = Color.White;

                    });

                }

            };

        }

        //一般
        void OnButtonG2A(object sender, EventArgs e)
        {
            //ボタン点灯
            G2B.BackgroundColor = Color.DeepSkyBlue;
            SendCmd_Check("mf_set_model normal", (Button)sender, Log.NORMAL);

        }
        //サイバー
        void OnButtonG2B(object sender, EventArgs e)
        {
            //ボタン点灯
            G2A.BackgroundColor = Color.DeepSkyBlue;
            SendCmd_Check("mf_set_model cybergun", (Button)sender, Log.CYBER);
        }
    }
}

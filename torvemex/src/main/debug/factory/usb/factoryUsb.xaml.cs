/*
 * Drives a factory test station for a device attached over USB. A scrolling column of buttons,
 * built in code, runs the steps. Most buttons send a text command or copy files to the device's
 * USB disk, then color themselves by the outcome: orange while running, dark gray on pass, red on
 * fail, gray for passed steps restored from a saved log. Commands mostly run on background tasks
 * through Usb.SendCmd and Usb.Read, and UI changes are posted back with
 * Device.BeginInvokeOnMainThread. Results go into a 50-slot check array shared through the static
 * CheckColum and reached as jsonLog.Check; TempLog fills a slot and SaveLog persists the log once
 * a device name is known, while the save button writes it to FACTORY_LOG.txt and deletes the
 * temporary copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using torvemex.libs.view;

namespace torvemex.src.main.debug.factory.usb
{
    #pragma warning disable 618
    public partial class factoryUsb : ContentView
    {
        public factoryUsb()
        {
            // Creates every button and assigns the fields that the handlers and BtnPass use, so it
            // has to run before anything touches those fields.
            InitializeComponent();

            // Subscribes after InitializeComponent because CameraBarCode is created there; before
            // that call the field is null.
            BarCodeRecieve();
        }

        //Webログ用
        JsonLog jsonLog = new JsonLog();


        //ログ初期化
        void OnLogInit(object sender, EventArgs e)
        {
            // Sets up USB, clears the check array and reloads the saved temporary log, then
            // repaints the buttons from the restored entries. When a log is found, InitLogh has
            // already called BtnPass, so the repaint runs twice.
            Usb.init();   //USB初期化
            InitLogh();   //ログ初期化
            BtnPass();    //スキップボタンの決定

            //ボタン点灯
            ((Button)sender).BackgroundColor = Color.Gray;
        }

        /// <summary>
        /// Copies the two firmware files from the phone's Download folder onto the device's USB
        /// disk, adds an empty BC_NVRAM.CFG and reads both firmware files back. It runs on the UI
        /// thread as a click handler, so the reads and writes hold that thread until done. Only
        /// exactly one detected disk is accepted; zero or several give the not-recognized alert.
        /// </summary>
        void OnButtonFormat(object sender, EventArgs e)
        {
            ((Button)sender).BackgroundColor = Color.Orange;

            //USB認識
            List<string> disk = Usb.GetDeviceList();

            //ファイル読み込み
            byte[] dfu = Storage.read("storage/emulated/0/Download/BT121_FW.dfu");
            byte[] bin = Storage.read("storage/emulated/0/Download/BT121_FW.bin");

            // Both firmware images must read back with data before anything is written. A missing
            // or empty file stops the whole sequence, so the disk is never left with only one of the pair.
            if (dfu == null || bin == null || dfu.Length == 0 || bin.Length == 0)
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
                // The writes are chained: the bin file is written only after the dfu write
                // succeeds, and the config file only after both. A failed dfu write reaches the
                // else branch below and shows the same not-recognized alert as a wrong disk count.
                if (Storage.write(dfu, disk[0] + @"/BT121_FW.dfu"))
                {
                    if (Storage.write(bin, disk[0] + @"/BT121_FW.bin"))
                    {
                        // BC_NVRAM.CFG is created with zero bytes, so it holds no content at all.
                        if (Storage.write(new byte[0], disk[0] + @"/BC_NVRAM.CFG"))
                        {
                            //dfu ファイル書込み確認
                            byte[] dfuRead = Storage.read(disk[0] + @"/BT121_FW.dfu");

                            //bin ファイル書込み確認
                            byte[] binRead = Storage.read(disk[0] + @"/BT121_FW.bin");

                            // The read-back only checks that each file came back with data; its
                            // bytes are not compared with dfu or bin.
                            if (dfuRead == null || binRead == null)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Application.Current.MainPage.DisplayAlert("USB", "ファイルの書き込み失敗", "OK");
                                    ((Button)sender).BackgroundColor = Color.Red;

                                });
                                return;
                            }

                            if (dfuRead.Length == 0 || binRead.Length == 0)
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
                                // ContinueWith runs after the operator dismisses the first alert,
                                // on a pool thread, which is why the second alert and the color
                                // change are posted to the main thread again. The FORMAT slot is
                                // logged only once the first alert has been closed.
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

        /// <summary>
        /// Writes an empty BC_DEBUG.CFG onto the single detected USB disk, then asks the operator
        /// to unplug and restart the device. No check slot is recorded for this step.
        /// </summary>
        void OnButton0A(object sender, EventArgs e)
        {
            ((Button)sender).BackgroundColor = Color.Orange;

            //USB認識
            List<string> disk = Usb.GetDeviceList();

            if (disk.Count == 1)
            {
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

        /// <summary>
        /// Runs the read/write test on a background task. It switches the SD interface with
        /// dev_sd_rate 1, waits for a pass line, then fetches the UID and the Bluetooth address.
        /// The address becomes jsonLog.device, which is what lets SaveLog start writing files.
        /// Unless a reloaded log already had a device, every check logged before this step succeeds
        /// stays in memory only.
        /// </summary>
        void OnButton0B(object sender, EventArgs e)
        {

            // Holds the parsed address; it is filled only on the success path.
            string address_n = "";

            Device.BeginInvokeOnMainThread(() =>
            {
                ((Button)sender).BackgroundColor = Color.Orange;
            });

            Task.Run(async () =>
            {

                Usb.SendCmd("dev_sd_rate 1");   //1bitモードに変更
                await Task.Delay(2 * 1000);

                //SDカードチェック
                int sdCheck = 0;
                // The SD check polls the USB reply up to 20 times at 100 ms each, so it gives up
                // after about 2 seconds on top of the 2-second settle delay. One read containing
                // "pass" or "SDRAM test all OK" ends the loop with sdCheck = 1. Otherwise sdCheck stays 2,
                // or stays 0 if the loop never runs.
                for (int i = 0; i < 20; i++)
                {
                    await Task.Delay(100 * 1);

                    // Each Usb.Read result is decoded as ASCII and tested on its own, so text
                    // split across two reads is never joined for the match.
                    byte[] result = Usb.Read();

                    string res = System.Text.Encoding.GetEncoding("ASCII").GetString(result, 0, result.Length);

                    if (res.Contains("pass") || res.Contains("SDRAM test all OK"))
                    {
                        sdCheck = 1;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The alert shows the raw reply that matched; its continuation does
                            // nothing.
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
                        sdCheck = 2;
                    }
                    //SD1bit変更完了？

                }

                // Any other value means no read matched, so the button turns red and UID_BT is
                // logged as failed.
                if (sdCheck == 1)
                {

                    //uid
                    Usb.SendCmd("get_uid");   //uid取得

                    await Task.Delay(100 * 1);

                    byte[] cmdU = Usb.Read();

                    // The UID is the whole decoded reply, stored without trimming or parsing.
                    jsonLog.uid = System.Text.Encoding.GetEncoding("ASCII").GetString(cmdU, 0, cmdU.Length);

                    await Task.Delay(100 * 1);

                    //address
                    Usb.SendCmd("get_btaddr");   //BTaddress取得

                    await Task.Delay(100 * 1);

                    byte[] cmd = Usb.Read();

                    string address = System.Text.Encoding.GetEncoding("ASCII").GetString(cmd, 0, cmd.Length);

                    await Task.Delay(100 * 1);

                    string[] fin = address.Split(' ');
                    // The reply from get_btaddr is split on spaces, and the second field with its
                    // last character dropped becomes the address. A reply without one fails the step.
                    if (fin.Length < 2 || fin[1].Length == 0)
                    {
                        BackColor(false, (Button)sender);
                        TempLog(Log.UID_BT, false);
                        return;
                    }
                    // Example: a reply "x 12AB;" splits into "x" and "12AB;", and dropping the
                    // last character gives "12AB". With more spaces, as in "x 12 AB;", only "12"
                    // is kept, which becomes "1".
                    address_n = fin[1].Substring(0,fin[1].Length-1);

                    //webログ
                    jsonLog.address = address_n;
                    // The same value is stored as address and as device; device names the
                    // per-device file Devices/<device>.txt and switches saving on in SaveLog.
                    jsonLog.device = address_n;
                    // Also copied into the static btAddress, which other code can read without
                    // holding this instance.
                    btAddress = address_n;
                    SaveLog();


                    BackColor(true,(Button)sender);   
                    TempLog(Log.UID_BT, true);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // TORVEMEX_ID and TORVEMEX_BT are unbordered title buttons used as labels
                        // for the two values.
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
            // Warns that the test takes 10 to 20 seconds, then starts SdramCheck without waiting
            // for the alert to close.
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage.DisplayAlert("USB","テスト完了まで10~20秒ほどかかります。", "OK");
            });

            SdramCheck((Button)sender);

        }


        //センサー確認
        void OnButton2(object sender, EventArgs e)
        {
            // Only the exposure query is sent; the result rests entirely on PassCheck finding a
            // pass word in the one read that follows.
            SendCmd_Check("dev_camera_get_exposure", (Button)sender, Log.SENSOR);
        }

        //人感センサー
        void OnButton3(object sender, EventArgs e)
        {
             // Turns sensor logging on, reads once after 10 ms and counts the non-zero bytes; more
             // than 10 counts as a pass. Example: a read with 11 non-zero bytes passes and one
             // with 10 fails, whatever the bytes say.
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

                // Logging is turned off and that reply is read and dropped unchecked; only the
                // first read decides the result.
                Usb.SendCmd("set_log_sensor off");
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
            // Sends a PMIC register read; like every SendCmd_Check caller, it passes only if the
            // reply contains "pass" or "SDRAM test all OK".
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
            // Sets the model to cybergun and logs under ACC; the same command from OnButtonG2B
            // logs under CYBER instead.
            SendCmd_Check("mf_set_model cybergun", (Button)sender, Log.ACC);
        }

        //通信確認
        void OnButton7(object sender, EventArgs e)
        {
            // Sends nothing over USB. The orange color is replaced by dark gray within the same
            // main-thread action, PING is logged as passed and a success alert is shown.
            Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Button)sender).BackgroundColor = Color.Orange;


                    ((Button)sender).BackgroundColor = Color.DarkGray;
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
            // Sends a reboot command, logs REBOOT as passed without reading any reply, and shows a
            // restart alert.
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
            // Each LED button sends one dev_test_led color command and logs under its own slot; C8
            // switches the LED off.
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
            // Each sound button plays one clip through dev_make_sound and logs under its own slot;
            // D1 uses the normal voice and D2 to D6 the cybergun set.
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

            // Removes BC_DEBUG.CFG on the device by command, waits 2 seconds, then sends the
            // reboot command and asks the operator to unplug and power on. REVOCERY_EXEC is logged
            // as passed without reading any reply.
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Button)sender).BackgroundColor = Color.Orange;
                });

                Usb.SendCmd("mf_file_remove BC_DEBUG.CFG");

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


            // With exactly one disk the button only turns orange and no slot is logged. Anything
            // else shows the not-recognized alert, turns the button red and logs REVOCERY_CHECK as
            // failed.
            List<string> disk = Usb.GetDeviceList();


            if (disk.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Button)sender).BackgroundColor = Color.Orange;

                });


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

            // Opens the Bluetooth test page as a modal inside a NavigationPage; the continuation
            // is empty, so the outcome of the push is not examined.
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
            // The operator confirms Bluetooth reachability by hand: pressing this grays both
            // Bluetooth buttons and logs BLUETOOTH as passed.
            Device.BeginInvokeOnMainThread(() =>
            {
                //ボタン点灯
                ((Button)sender).BackgroundColor = Color.Gray;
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
            // Performs the same write as OnButton0A, an empty BC_DEBUG.CFG on the single disk,
            // followed by different alert text.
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
            // Showing and enabling the camera view is what lets barcode values reach the handler
            // set up in BarCodeRecieve.
            Device.BeginInvokeOnMainThread(() =>
            {
                CameraBarCode.IsVisible = true;
                CameraBarCode.IsEnabled = true;

            });
            // Clearing sn re-arms that handler, which accepts a value only while sn is empty and
            // the camera is visible. SERIALNUMBER stays marked failed until a scan arrives.
            jsonLog.sn = "";
            TempLog(Log.SERIALNUMBER, false);
        }

        //バーコード書き込み
        void OnButtonG1B(object sender, EventArgs e)
        {
            // Runs only once a serial has been scanned. SendCmd_Check gets no slot here, so it
            // only colors the button, and SERIALNUMBER is logged as passed at once, before the
            // device has replied.
            if (!jsonLog.sn.Equals(""))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SendCmd_Check("mf_set_serial " + jsonLog.sn, (Button)sender);
                });
                TempLog(Log.SERIALNUMBER, true);

            }
        }

        //バーコード修正
        void OnButtonG1C(object sender, EventArgs e)
        {
            // Reads the stored serial back and shows the raw reply for the operator to compare;
            // the check button is grayed without the reply being inspected.
            sendcmd("mf_get_serial");
            barcodeCheck.BackgroundColor = Color.Gray;

        }

        /// <summary>
        /// Hooks the camera's decoded-value event; the handler runs for every value the camera
        /// reports.
        /// </summary>
        void BarCodeRecieve()
        {
            CameraBarCode.OnCameraBarCodeValue += (value) =>
            {
                // Only the first value after OnButtonG1A is accepted. sn is set right after the UI
                // work is queued, so later callbacks see a non-empty sn and take the else branch,
                // which whitens the three serial buttons. Example: scans "A" then "B" leave sn as
                // "A".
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
                    jsonLog.sn = value;
                    // This SaveLog writes only if device is already set; the queued TempLog saves
                    // again once it runs.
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
            // Pressing normal mode paints the cybergun button blue, and OnButtonG2B does the
            // reverse, so the pair shows which model was chosen; BtnPass restores the same pairing
            // from slots 30 and 31.
            SendCmd_Check("mf_set_model normal", (Button)sender, Log.NORMAL);

        }
        //サイバー
        void OnButtonG2B(object sender, EventArgs e)
        {
            //ボタン点灯
            G2A.BackgroundColor = Color.DeepSkyBlue;
            SendCmd_Check("mf_set_model cybergun", (Button)sender, Log.CYBER);
        }

		#region "画面レイアウト"

		/// <summary>
		/// Fields are assigned in InitializeComponent and repainted by BtnPass; the three olive
		/// buttons added last have no field and keep their color.
		/// </summary>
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
		/// <summary>
		/// Barcode camera view, created hidden and disabled. OnButtonG1A shows it, and the barcode
		/// handler hides it again after the first accepted value.
		/// </summary>
		exCameraView CameraBarCode;
		Button G2A;
		Button G2B;
		Button G3;
		Button logEnd;

		/// <summary>
		/// Builds the UI as one vertical StackLayout inside a ScrollView. The order of the
		/// addButton calls is the on-screen order, and each returned button is kept in its field.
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
		/// Builds a 200 by 50 button with black 16-point text and a 10-unit margin. bordered adds a
		/// 2-unit black border; addButton always asks for it and addTitle never does.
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
			if (bordered)
			{
				button.BorderColor = Color.Black;
				button.BorderWidth = 2;
			}
			return button;
		}

		static Button addButton(StackLayout stack, string text, EventHandler clicked)
		{
			// The default background is white, the color BtnPass uses for steps not yet passed.
			return addButton(stack, text, clicked, Color.White);
		}

		static Button addButton(StackLayout stack, string text, EventHandler clicked, Color backgroundColor)
		{
			var button = createButton(text, backgroundColor, true);
			// Buttons made here are clickable; addTitle buttons get no handler.
			button.Clicked += clicked;
			stack.Children.Add(button);
			return button;
		}

		/// <summary>
		/// Titles are blue, unbordered buttons with no Clicked handler; they are used to display
		/// the UID and the address.
		/// </summary>
		static Button addTitle(StackLayout stack, string text)
		{
			var button = createButton(text, Color.Blue, false);
			stack.Children.Add(button);
			return button;
		}

		#endregion


		/// <summary>
		/// Factory-ship sequence: format, then init_config, then reboot, with 2 seconds between
		/// them. SendCmd_Check returns as soon as it has started its own task, so the delays are
		/// the only spacing between the commands. Each call also colors the button from its own
		/// task, so the gray set here can be replaced by a later result. No slot is logged, because
		/// no index is passed.
		/// </summary>
		void OnButtonG3(object sender, EventArgs e) {

			Device.BeginInvokeOnMainThread(() =>
				((Button)sender).BackgroundColor = Color.Orange
			);

			Task.Run(async () => {
				//フォーマット
				SendCmd_Check("format", (Button)sender);
				await Task.Delay(2000);
				SendCmd_Check("init_config", (Button)sender);
				await Task.Delay(2000);


				Device.BeginInvokeOnMainThread(() =>
					((Button)sender).BackgroundColor = Color.Gray
				);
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
            // Removes BC_DEBUG.CFG, sends two reboot commands 2 seconds apart, waits 2 more
            // seconds and asks the operator to reinsert the device. No reply is read and nothing
            // is logged.
            Task.Run(async () => {
                //ユーザデバックファイルだけ消して再起動
                Usb.SendCmd("mf_file_remove BC_DEBUG.CFG");
                await Task.Delay(2000);

                //ディスク再起動
                Usb.SendCmd("reboot dev macnilby32");
                await Task.Delay(2000);

                Usb.SendCmd("dev_reboot");
                await Task.Delay(2000);

                Device.BeginInvokeOnMainThread(new Action(() => {
                    App.Current.MainPage.DisplayAlert("USB", "ディスクとしてTorvemexが認識されていません。抜き差ししてください。", "OK");
                }));
            });

        }

        //フォーマットボタン
        void OnButtonZ2(object sender, EventArgs e)
        {
            // Formats with mf_format all, coloring the button by the reply, then after 2 seconds
            // asks for the device to be reinserted.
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
			// Sends "format all" through sendcmd, so the operator sees the raw reply and no color
			// or log changes.
			sendcmd ("format all");
		}

        //ファクトリーフォーマット
        void OnButtonZ4(object sender, EventArgs e)
        {
            // Sends the same mf_format all as OnButtonZ2 but shows no follow-up alert; the
            // trailing delay only ends the task.
            Task.Run(async () => {
                SendCmd_Check("mf_format all", (Button)sender);
                await Task.Delay(2000);
            });

        }

        /// <summary>
        /// Sends cmd on a background task, waits 1 second, reads one reply and shows it as ASCII
        /// text in an alert. Callers return at once and get no result back.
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
		/// Shared runner for single-command checks. It posts orange, sends cmd on a background task
		/// and reads one reply through PassCheck. Only 0 counts as success, so a "fail" reply, an
		/// empty reply or any other text turns the button red. With the default checkIndex of -1,
		/// TempLog returns at once and only the button color changes.
		/// </summary>
		private void SendCmd_Check(string cmd,Button btn,int checkIndex = -1) {
			// The slot is set to pass before the command is sent; the background task then
			// overwrites it with the real outcome.
			TempLog(checkIndex,true);
			int Pass= 0;
			Task.Run(() => {

				Device.BeginInvokeOnMainThread(() => {
					btn.BackgroundColor = Color.Orange;
				});

				Usb.SendCmd(cmd);
                // The loop body runs exactly once, so there is a single read and no retry.
                for (int i = 0; i < 1; i++)
                {
                    Pass = PassCheck();
                    if (Pass == 0 || Pass == 2)
                    {
                        break;
                    }
                }
                BackColor (Pass==0, btn);

				var encoder = Encoding.GetEncoding("ASCII");
				if (Pass==0) {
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
			// Reads once and maps the reply: 0 if it contains "pass" or "SDRAM test all OK", 1 if
			// it contains "fail", 2 if it is empty.
			try {
				byte[] buf = Usb.Read();
				string rec = Encoding.GetEncoding("ASCII").GetString(buf, 0, buf.Length);

				// "pass" is tested first, so a reply containing both "pass" and "fail" returns 0.
				if ((rec.Contains ("pass"))||(rec.Contains ("SDRAM test all OK"))) {
					return 0;
				} else if (rec.Contains ("fail")) {
					return 1;
				} else if (rec.Equals("")) {
					return 2;
				}
			} catch (Exception) {
			}
			// Reached for any other non-empty text, or when the read or the decode throws, since
			// the catch swallows the exception.
			return -1;
		}

		/// <summary>
		/// Runs the fuel-gauge test. It sends mf_test_fg, reads the reply and matches it against
		/// RegExpUtil.Pattern. The matches drive both the pass decision and a table page listing
		/// group 1 of each match, which is pushed on this view's Navigation.
		/// </summary>
		private void BatCheck(Button btn)
        {
			Task.Run(() => {
                Device.BeginInvokeOnMainThread(() => {
                    btn.BackgroundColor = Color.Orange;
                });

                bool pass = false;
				//パスを確認
				Usb.SendCmd("mf_test_fg");
				// The read follows the send with no delay, unlike the 1-second wait in sendcmd.
				byte[] buf = Usb.Read();
				string rec = Encoding.GetEncoding("ASCII").GetString(buf, 0, buf.Length);
				Debug.WriteLine(rec);
				System.Text.RegularExpressions.MatchCollection matchResult = RegExpUtil.Singleton.Matches(RegExpUtil.Pattern, rec);
				Debug.WriteLine("count :"+matchResult.Count);

				// Every match is checked; pass is true when groups 3 to 6 of all of them lie in
				// 0..200. With no matches, pass stays false.
				for (int i = 0; i< matchResult.Count; i++)
				{
                    int min = 0;
                    int max = 200;
                    string ps2 = matchResult[i].Groups[3].Value;
                    int res2 = int.Parse(ps2);

                    string ps3 = matchResult[i].Groups[4].Value;
                    int res3 = int.Parse(ps3);

                    string ps4 = matchResult[i].Groups[5].Value;
                    int res4 = int.Parse(ps4);


                    string ps5 = matchResult[i].Groups[6].Value;
                    int res5 = int.Parse(ps5);

                    // Example: groups 150, 0, 200, 201 fail because 201 > 200, while 150, 0, 200,
                    // 200 pass, since both bounds are inclusive.
                    if ((res2 < min || res2 > max) ||
                       (res3 < min || res3 > max) ||
                       (res4 < min || res4 > max) ||
                       (res5 < min || res5 > max))
                    {
                        pass = false;
                        break;
                    }
                    else
                    {
                        // pass is set match by match, but a failing match breaks out of the loop,
                        // so pass ends true only when every match is in range.
                        pass = true;
                    }
				}

				Device.BeginInvokeOnMainThread(new Action(() =>
				{
					TableSection table = new TableSection("バッテリーチェック");
                    // The table lists group 1 of every match.
                    for (int i = 0; i < matchResult.Count; i++)
                    {
                        table.Add(new TextCell { Text = matchResult[i].Groups[1] + "" });
                    }
					var root = new TableRoot ();
					root.Add(table);
					var dialog = new ContentPage{ Content = new TableView{ Root = root } };
					this.Navigation.PushAsync(dialog);
				}));
                // BackColor posts its own main-thread action, so the call needs no wrapping; it
                // can land before or after the table page appears.
                BackColor(pass, btn);
            });
		}

        /// <summary>
        /// SDRAMテスト
        /// </summary>
        /// <param name="btn">Button.</param>
        private void SdramCheck(Button btn)
        {
            // Sends mf_test_sdram and colors the button from one PassCheck read; unlike
            // SendCmd_Check, it records no check slot.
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
			// Posts the change to the main thread so background tasks can call it: dark gray when
			// flg is true, red otherwise.
			Device.BeginInvokeOnMainThread(() =>{
				if (flg) {
					btn.BackgroundColor = Color.DarkGray;
				} else {
					btn.BackgroundColor = Color.Red;
				}

			});
		}

		/// <summary>
		/// Clears every slot of the shared check array, then replaces jsonLog with the one
		/// deserialized from DOCUMENTS/TEMP_LOG.txt.
		/// </summary>
		private void InitLogh() {

			for (int i = 0; i < CheckColum.Length; i++) {
				CheckColum [i] = "";
			}
			jsonLog = (JsonLog)Json.buf2Json <JsonLog> (Storage.read (e_StoragePath.DOCUMENTS, JsonLog.NAME), null);
			// A null result gives a fresh JsonLog, whose Check still refers to the static array
			// that was just cleared.
			if (jsonLog == null) {
				jsonLog = new JsonLog ();
				Device.BeginInvokeOnMainThread(new Action(() => {
					App.Current.MainPage.DisplayAlert("USB", "ログ作成", "OK");
				}));
			} else {
				// A restored log brings back the Bluetooth address and repaints the buttons from
				// its slots.
				btAddress = jsonLog.address;
				BtnPass ();

				Device.BeginInvokeOnMainThread(new Action(() => {
					TORVEMEX_ID.Text = jsonLog.uid;
					TORVEMEX_BT.Text = jsonLog.address;
				}));
			}
		}

		/// <summary>
		/// Writes "index:pass" or "index:fail" into the slot and saves; -1 means no slot, so the
		/// method returns at once. Example: TempLog(3, false) stores "3:fail", which BtnPass treats
		/// as not passed because it lacks "pass".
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
        /// Writes the log's JSON and then a newline to DOCUMENTS/FACTORY_LOG.txt in two WriteStream
        /// calls, deletes the temporary log and shows the serial number in a done alert.
        /// </summary>
        private void FinishLog ()
		{
			var data = "\n";
			byte[] writeByte = System.Text.Encoding.GetEncoding("ASCII").GetBytes(data);

			Storage.WriteStream (Json.json2Buf (jsonLog), e_StoragePath.DOCUMENTS, "FACTORY_LOG.txt");

			Storage.WriteStream(writeByte,e_StoragePath.DOCUMENTS,"FACTORY_LOG.txt");
          
			// With TEMP_LOG.txt gone, the next log-init starts fresh. The in-memory jsonLog is
			// kept, so later TempLog calls save it again under the same device.
			Storage.delete (e_StoragePath.DOCUMENTS, JsonLog.NAME);
			Device.BeginInvokeOnMainThread(new Action(() => {
				App.Current.MainPage.DisplayAlert("USB", jsonLog.sn+":ログ保存完了", "OK");
			}));
		}

		/// <summary>
		/// Persists only when device is non-empty. The same JSON goes to DOCUMENTS/TEMP_LOG.txt,
		/// which InitLogh reloads, and to a per-device file; with device empty the call does
		/// nothing.
		/// </summary>
		private void SaveLog() {
	      
			if (!jsonLog.device.Equals ("")) {
				Storage.write (Json.json2Buf (jsonLog), e_StoragePath.DOCUMENTS, JsonLog.NAME);
				// Example: device "12AB" gives the documents storage path followed directly by
				// "Devices/12AB.txt".
				Storage.write (Json.json2Buf (jsonLog), Storage.getStoragePath (e_StoragePath.DOCUMENTS) + "Devices/" + jsonLog.device + ".txt", null);
			}
		}

#pragma warning restore 618
		/// <summary>
		/// Has no body; scanned values arrive through the OnCameraBarCodeValue handler set up in
		/// BarCodeRecieve.
		/// </summary>
		public void OnCameraBarCode (string value){
		}

		/// <summary>
		/// Repaints every button that has a field, on the main thread: all white first, then gray
		/// for each slot that contains "pass". Slots follow CHECKINDEX: 0 covers both A0 buttons, 1
		/// to 7 are A1 to A7, 8 to 10 are B1 to B3, 11 to 18 are C1 to C8, 19 to 24 are D1 to D6,
		/// 29 is the barcode pair and 49 is the init button.
		/// </summary>
		private void BtnPass() {

			Device.BeginInvokeOnMainThread(new Action(() =>
            {
				// Null slots become empty strings, so the Contains calls below do not throw on
				// them.
				for (int i = 0; i < jsonLog.Check.Length; i++) {
					if (jsonLog.Check[i] == null) {
						jsonLog.Check [i] = "";
					}
				}


				// Resetting to white first lets slots that no longer pass lose their gray.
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

				if (jsonLog.Check[49].Contains ("pass")) {
					init.BackgroundColor = Color.Gray;
				}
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
				if (jsonLog.Check [24].Contains ("pass")) {
					F1.BackgroundColor = Color.Gray;
					F2.BackgroundColor = Color.Gray;
				}

				if (jsonLog.Check [29].Contains ("pass")) {
					barcode.BackgroundColor = Color.Gray;
					barcodeWrite.BackgroundColor = Color.Gray;
				}

				// Slots 30 and 31 are the two model choices; the chosen one turns gray and the
				// other blue, matching what OnButtonG2A and OnButtonG2B paint.
				if (jsonLog.Check [30].Contains ("pass")) {
					G2A.BackgroundColor = Color.Gray;
					G2B.BackgroundColor = Color.DeepSkyBlue;
				}

				if (jsonLog.Check [31].Contains ("pass")) {
					G2A.BackgroundColor = Color.DeepSkyBlue;
					G2B.BackgroundColor = Color.Gray;
				}

				// Slot 32 grays the factory-ship button.
				if (jsonLog.Check [32].Contains ("pass")) {
					G3.BackgroundColor = Color.Gray;
				}
				
            }));

		}



        /// <summary>
        /// Static, so it outlives any one instance of this view; it is set from the parsed reply in
        /// OnButton0B and from a reloaded log in InitLogh.
        /// </summary>
        public static string btAddress = "";

        /// <summary>
        /// Serializable record of one unit's test run. uid, address, device and sn start empty.
        /// NAME is static, so it is left out of the JSON; it names the temporary file.
        /// </summary>
        [JsonObject("JsonLog")]
        public class JsonLog
        {
            public string uid;
            public string address;
            public string device;
            public string sn;

            public static string NAME = "TEMP_LOG.txt";

            /// <summary>
            /// Check has no storage of its own: get and set go straight to the static CheckColum.
            /// Every JsonLog instance therefore shares one array, and creating a new JsonLog leaves
            /// the existing slots in place.
            /// </summary>
            public string[] Check
            {
                get { return CheckColum; }
                set { CheckColum = value; }
            }

            public JsonLog()
            {
                uid = "";
                sn = "";
                address = "";
                device = "";
            }
        };

        /// <summary>
        /// Fifty slots indexed by CHECKINDEX values. Each holds null until InitLogh or BtnPass sets
        /// it to "", and "n:pass" or "n:fail" once TempLog writes it.
        /// </summary>
        public static string[] CheckColum = new string[50];
        /// <summary>
        /// Slot numbers for the check array. Members count up from 0, so A0 to G3 are 0 to 32 (E1
        /// is 25, G1 is 29, G3 is 32), and INIT jumps to 49, the last slot.
        /// </summary>
        private enum CHECKINDEX : int
        {
            A0 = 0,
            A1,
            A2,
            A3,
            A4,
            A5,
            A6,
            A7,
            B1,
            B2,
            B3,
            C1,
            C2,
            C3,
            C4,
            C5,
            C6,
            C7,
            C8,
            D1,
            D2,
            D3,
            D4,
            D5,
            D6,
            E1,
            E2,
            F1,
            G0,
            G1,
            G2A,
            G2B,
            G3,
            INIT = 49,
        };

        /// <summary>
        /// Shows the init-success alert and marks slot 7, CHECKINDEX.A7, as passed; InitNotFinished
        /// below marks the same slot failed.
        /// </summary>
        private void InitFinished() {
            Application.Current.MainPage.DisplayAlert("USB", "初期化が成功・終了しました。", "OK");
            TempLog((int)CHECKINDEX.A7, true);
        }

        private void InitNotFinished() {
             Application.Current.MainPage.DisplayAlert("USB", "初期化がまだ終わっていません。", "OK");
             TempLog((int)CHECKINDEX.A7, false);
        }
    }
}

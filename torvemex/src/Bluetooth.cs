/*
 * Static facade over the platform Bluetooth service fetched from DependencyService, covering both
 * BLE and Classic links. initialize must run first, since every other method goes through m_ibt.
 * Results that arrive later (pairing, scan end, connect, disconnect, received data) go to the
 * BluetoothDelegate set with Delegate, often from background tasks. Outgoing commands are ASCII
 * text framed with a trailing line feed. Classic reception runs as a polling loop whose start and
 * stop are coordinated through two static flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace torvemex
{
	/// <summary>
	/// Device record passed between the platform layer and callers; PairingBLE treats an empty
	/// DeviceAdress as no device found.
	/// </summary>
	public class BtDeviceParam
	{
		public static string NAME{get{ return "BtDeviceParam"; } }
		public string DeviceName { get; set; }
		public string DeviceAdress { get; set; }
		public string DevicePin { get; set; }
		public string DeviceRssi { get; set; }


		/// <summary>
		/// Starts every field as an empty string rather than null, so the comparisons with "" work
		/// on a fresh instance.
		/// </summary>
		public BtDeviceParam()
		{
			DeviceName = "";
			DeviceAdress = "";
			DevicePin = "";
			DeviceRssi = "";
		}
	}

	public class Bluetooth
	{
		/// <summary>
		/// Platform implementation; stays null until initialize runs.
		/// </summary>
		private static IBluetooth m_ibt;
		public static readonly string STR_CLASSIC_SPP_UUID = "00001101-0000-1000-8000-00805F9B34FB";
		public static readonly string STR_CLASSIC_RFCOMM_UUID = "00000003-0000-1000-8000-00805F9B34FB";
		/// <summary>
		/// Single line-feed byte appended by SendBufferBLE and SendCmdClassic.
		/// </summary>
		public static readonly byte[] CMDEND = { 0x0A };
		/// <summary>
		/// Receiver of all asynchronous results; must be set through Delegate before any method
		/// that reports back is called.
		/// </summary>
		private static BluetoothDelegate m_delegateBt;

		public Bluetooth(){}

		public static void initialize()
		{
			m_ibt = DependencyService.Get<IBluetooth>(DependencyFetchTarget.GlobalInstance);
			m_ibt.initBLE();
			m_ibt.initClassic(STR_CLASSIC_SPP_UUID);
		}

		public static void Delegate(BluetoothDelegate d)
		{
			m_delegateBt = d;
		}

		public static void PairingBLE()
		{
			BtDeviceParam param = null;
			int retry = 3;
			// Returns at once and works on a background task. It makes up to three 1 s scan
			// windows and stops early once nearDevice returns a non-empty address, then reports
			// success with that device or failure through the delegate.
			Task.Run(async () => {
				while (true)
				{
					if (retry <= 0) break;

					m_ibt.scanStartBLE();
					await Task.Delay(1000);
					m_ibt.scanStopBLE();

					param = m_ibt.nearDevice("Torvemex");
					if (param.DeviceAdress != "")
					{
						break;
					}
					retry--;
				}
				m_ibt.scanStopBLE();
				if (param.DeviceAdress != "") m_delegateBt.OnPairingBleSucsses(param);
				else m_delegateBt.OnPairingBleFailure();

				m_ibt.scanStopBLE();
			});
		}

		/// <summary>
		/// デバイスをスキャン
		/// </summary>
		/// <returns></returns>
		public static async Task ScanBLE()
		{
			m_ibt.scanStartBLE();
			await Task.Delay(1000);
			m_ibt.scanStopBLE();
		}

		/// <summary>
		/// 接続コマンドの発効
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		public static async Task<bool> ConnectBLE(BtDeviceParam device)
		{
			// Polls only if the platform accepted the request; it checks every 100 ms up to 100
			// times, so it gives up after about 10 s.
			if (m_ibt.connectBLE(device))
			{
				for (int i = 0; i < 100; i++)
				{
					await Task.Delay(100);
					if (IsConnectedBLE(device)) return true;
				}
			}
			return false;
		}

		public static bool IsConnectedBLE(BtDeviceParam device)
		{
			return m_ibt.IsConnectedBLE(device);
		}
		/// <summary>
		/// 切断処理の発行
		/// </summary>
		public static void DisConnectBLE()
		{
			try
			{
				// Any exception from the platform disconnect is discarded.
				m_ibt.disconnectBLE();
			}
			catch (Exception ex)
			{
			}
		}


		/// <summary>
		/// 送信
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns></returns>
		public static void SendCmdBLE(string cmd)
		{
			byte[] data = System.Text.Encoding.GetEncoding("ASCII").GetBytes(cmd);
			SendBufferBLE(data);
		}

		/// <summary>
		/// Frames the payload with CMDEND; for example "ping" is written as 70 69 6E 67 0A.
		/// </summary>
		public static void SendBufferBLE(byte[] data)
		{
			List<Byte> lst = new List<Byte>();
			lst.AddRange(data);
			lst.AddRange(CMDEND);
			m_ibt.writeValueBLE(lst.ToArray());
		}

		/// <summary>
		/// BLE受信
		/// </summary>
		public static void ReadBLE2()
		{
			// Polls every 100 ms; null reads are skipped. The first exception ends the loop and
			// fires OnRecivedFailureBle. Each call starts another independent loop.
			Task.Run(async () => {
				try
				{
					while (true)
					{
						await Task.Delay(100);
						byte[] data = m_ibt.readValueBLE();
						if (data != null)
						{
							m_delegateBt.OnRecivedBle(data);
						}
					}
				}
				catch (Exception ex)
				{
					m_delegateBt.OnRecivedFailureBle();
					return;
				}
			}); 
		}

		public static byte[] ReadBLE()
		{
			return m_ibt.readValueBLE();
		}

		public void OnReciveBle(byte[] buf)
		{
			
		}
		/// <summary>
		/// Classicデバイスのペアリング
		/// </summary>
		public static void PairingClassic(string adress)
		{
		}

		public static void ScanClassic(int timeout = 12000)
		{
			// Scans for timeout milliseconds (12 s by default), then stops and raises OnScanFinish
			// from the background task.
			Task.Run(async () => {
				m_ibt.scanStartClassic();
				await Task.Delay(timeout);
				m_ibt.scanStopClassic();
				m_delegateBt.OnScanFinish();
			});

		}

		public static int ScanClassicIOS()
		{
			// Only starts the scan and returns the platform's integer result; nothing here stops
			// it.
			return m_ibt.scanStartClassic();
		}

		/// <summary>
		/// Classicデバイスと接続
		/// </summary>
		/// <param name="device"></param>
		public static void ConnectClassic(BtDeviceParam device)
		{
			if (m_ibt.isConnetedClassic() == false)
			{
				if (m_ibt.connectClassic(device, STR_CLASSIC_SPP_UUID))
				{
					try
					{
						// Success is reported about 100 ms later from a background task. Failure
						// and the already-connected case are reported synchronously on the
						// caller's thread.
						Task.Run(async() => {
							await Task.Delay(100);
							m_delegateBt.OnConnectedClassic();
						});
					}
					catch (Exception ex)
					{
					}
				}
				else
				{
					m_delegateBt.OnConnectFailureClassic();
				}	
			}
			else
			{
				m_delegateBt.OnConnectedClassic();
			}
		}

		public static bool IsConnectClassic()
		{
			return m_ibt.isConnetedClassic();
		}

		public static bool IsConnectClassic(BtDeviceParam device)
		{
			return m_ibt.isConnetedClassic(device);
		}

		/// <summary>
		/// Classicデバイスとの接続を切る
		/// </summary>
		/// <returns></returns>
		public static void DisConnectClassic()
		{
			if (m_ibt.isConnetedClassic()) {

				// Order matters: sensor logging is switched off while the link is still up. The
				// read loop checks its stop flag once per 100 ms pass, so the 100 ms wait gives it
				// time to exit before the link closes. The delegate is told only after the
				// disconnect.
				Task.Run(async () => {
					await Task.Delay(10);
					SendCmdClassic("set_log_sensor off");
					await Task.Delay(10);
					ReadClassicThreadStop();
					await Task.Delay(100);
					m_ibt.disconnectClassic();
					await Task.Delay(10);
					m_delegateBt.OnDisConnectedClassic();
				});
			}
			else
			{
				m_delegateBt.OnDisConnectFailureClassic();
			}
		}

		//　Classicデバイスにメッセージを送信
		public static void SendCmdClassic(string cmd)
		{
			List<Byte> lst = new List<Byte>();
			byte[] data = System.Text.Encoding.GetEncoding("ASCII").GetBytes(cmd);
			lst.AddRange(data);
			lst.AddRange(CMDEND);
			SendBufferClassic(lst.ToArray());
		}

		public static void SendBufferClassic(byte[] data)
		{
			// Writes the bytes as given, with no terminator, passing the full array length.
			m_ibt.writeValueClassic(data, data.Length);
		}

		/// <summary>
		/// Stop request set by ReadClassicThreadStop; the running flag keeps ReadClassicThread from
		/// starting a second loop.
		/// </summary>
		private static bool m_ClassicReciveThreadStop;
		private static bool m_IsClassicReciveThread;

		/// <summary>
		/// Classicデバイスからメッセージを受信
		/// </summary>
		/// <returns></returns>
		public static void ReadClassicThread()
		{
			// A call while a loop is running does nothing; the stop flag is reset only when a new
			// loop starts.
			if (m_IsClassicReciveThread == false)
			{
				m_ClassicReciveThreadStop = false;
				m_IsClassicReciveThread = true;
				Task.Run(async () => {
					while (true)
					{
						try
						{
							await Task.Delay(100);
							byte[] buf = m_ibt.readValueClassic();
							if (buf != null)
							{
								// Empty reads are dropped, so the delegate only sees non-empty
								// buffers.
								if (buf.Length > 0)
								{
									m_delegateBt.OnReciveSuccessClassic(buf);
								}
								buf = null;
							}

							// The stop flag is read only after a read, so a stop request still
							// allows one more read and callback.
							if (m_ClassicReciveThreadStop)
							{
								m_IsClassicReciveThread = false;
								break;
							}
						}
						catch (Exception ex)
						{
							// An exception ends the loop with no delegate call; clearing the flag
							// lets a later ReadClassicThread start a new loop.
							m_IsClassicReciveThread = false;
							break;
						}
					}
				}); 
			}
		}

		/// <summary>
		/// Classicデバイスからメッセージ受信スレッドの停止
		/// </summary>
		public static void ReadClassicThreadStop()
		{
			m_ClassicReciveThreadStop = true;
		}

		public static void ReadClassic(byte[] buf)
		{
			// Passes the caller's buffer and its full length to the platform read.
			m_ibt.readValueClassic(buf, buf.Length);
		}
		public static byte[] ReadClassic()
		{
			return m_ibt.readValueClassic();
		}
	}
}

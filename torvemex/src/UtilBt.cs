using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace torvemex
{
	/// <summary>
	/// Torvemex 本体との Classic Bluetooth (SPP) 通信. 写真転送とファームウェア情報の取得.
	///
	/// コマンドは ASCII テキスト + 0x0A (Bluetooth.SendCmdClassic)。応答は Bluetooth.ReadClassic で読む。
	/// テキスト応答は 1 行 "&lt;コマンド&gt; &lt;値&gt;\n"。
	///
	///   get_status      -> "get_status &lt;version&gt;"   ファームウェアのバージョン
	///                      ("get_status 2" = Android 専用, "get_status 1" = iOS/Android 両対応: Instance.TORVEMEX_FW_*)
	///   get_uid         -> "get_uid &lt;uid&gt;"
	///   get_battery     -> "get_battery &lt;0-100&gt;"     電池残量 (%)
	///   transfer_ready  -> "transfer_ready pass"        写真転送の準備
	///   iter_image      -> "iter_image &lt;残り枚数&gt; &lt;savename&gt;"                         (e_Transfer.ITER_IMAGE, FW 0.6)
	///   iter_image2     -> "iter_image2 &lt;残り枚数&gt; &lt;yyyy:MM:dd HH:mm:ss&gt; &lt;savename&gt;"  (e_Transfer.ITER_IMAGE2, それ以外)
	///                      残り枚数 0 は転送済み。
	///   image_start     -> 0x55 0x10 (HEADER_LSB, HEADER_MSB), ファイルサイズの ASCII 数字, 0x0A,
	///                      続いて JPEG 本体を CHUNK_SIZE (4192) バイトずつ。送り終えた写真は送信済みになる。
	///
	/// 取得したファームウェア情報は DOCUMENTS/FW (JsonFW) に保存し、GetFWVersion はそれを返す。
	/// クラウドの最新版は TorvemexCloud.URL_FW の JsonFW: os に応じた android[] / ios[] のうち
	/// status が FW_RELEASE_STATE の項目 (get_status = その版のバージョン)。
	/// </summary>
	public static class UtilBt
	{
		public const int CHUNK_SIZE = 4192;
		public const byte HEADER_LSB = 0x55;
		public const byte HEADER_MSB = 0x10;

		// リンク上のやり取りは一度に一つ (電池残量の問い合わせが転送に割り込まないように)
		private static readonly System.Threading.SemaphoreSlim m_link = new System.Threading.SemaphoreSlim(1, 1);

		// 応答待ち (100ms 単位)
		private const int REPLY_WAIT = 20;
		private const int DATA_WAIT = 30;

		/// <summary>
		/// 受信済みのデータを読み捨てる.
		/// </summary>
		private static void Drain()
		{
			for (int i = 0; i < 10; i++)
			{
				var buf = Bluetooth.ReadClassic();
				if (buf == null || buf.Length == 0) return;
			}
		}

		/// <summary>
		/// コマンドを送り、"&lt;コマンド&gt; " で始まる応答行を返す. 応答がなければ null.
		/// </summary>
		private static async Task<string> Command(string cmd)
		{
			await m_link.WaitAsync();
			try
			{
				return await Exchange(cmd);
			}
			finally
			{
				m_link.Release();
			}
		}

		private static async Task<string> Exchange(string cmd)
		{
			Drain();
			Bluetooth.SendCmdClassic(cmd);
			var text = "";
			for (int i = 0; i < REPLY_WAIT; i++)
			{
				await Task.Delay(100);
				var buf = Bluetooth.ReadClassic();
				if (buf != null && buf.Length > 0)
				{
					text += Encoding.ASCII.GetString(buf, 0, buf.Length);
				}
				var lines = text.Split('\n');
				for (int k = 0; k < lines.Length - 1; k++)
				{
					if (lines[k].StartsWith(cmd + " "))
					{
						return lines[k].TrimEnd('\r');
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 接続中の機器が TORVEMEX か確認.
		/// </summary>
		public static async Task<bool> TorvemexDeteCorrection()
		{
			return await Command("get_status") != null;
		}

		/// <summary>
		/// 本体のファームウェア情報を取得して保存. {version, os}、取得できなければ null.
		/// </summary>
		public static async Task<Dictionary<string, string>> GetFW2Torvemex()
		{
			var status = await Command("get_status");
			var uid = await Command("get_uid");
			if (status == null || uid == null) return null;

			var up = TorvemexCloud.TorvemexUidFirebaseDatabaseUpload(status, uid);
			if (up == null) return null;

			var fw = (JsonFW)Json.buf2Json<JsonFW>(Storage.read(e_StoragePath.DOCUMENTS, JsonFW.NAME), null) ?? new JsonFW();
			fw.get_status = status;
			fw.get_uid = up["uid"];
			fw.firmware_version = up["version"];
			Storage.write(Json.json2Buf(fw), e_StoragePath.DOCUMENTS, JsonFW.NAME);

			return GetFWVersion();
		}

		/// <summary>
		/// GetFW2Torvemex が保存した情報. {version, os}、未取得なら null.
		/// </summary>
		public static Dictionary<string, string> GetFWVersion()
		{
			var fw = (JsonFW)Json.buf2Json<JsonFW>(Storage.read(e_StoragePath.DOCUMENTS, JsonFW.NAME), null);
			if (fw == null || fw.get_status == "") return null;

			var os = fw.get_status.Equals(Instance.TORVEMEX_FW_ANDROID) ? e_OS.ANDROID_ONRY : e_OS.IOS_ANDROID;
			return new Dictionary<string, string> { { "version", fw.firmware_version }, { "os", os.ToString() } };
		}

		/// <summary>
		/// クラウドの最新リリース. {version, firmware, sha1}、取得できなければ null.
		/// </summary>
		public static async Task<Dictionary<string, string>> GetFW2Cloud(string os)
		{
			var latest = await TorvemexCloud.TorvemexCloudGet<JsonFW>(TorvemexCloud.URL_FW);
			var list = latest == null ? null : (os == e_OS.ANDROID_ONRY.ToString() ? latest.android : latest.ios);
			var release = list?.FirstOrDefault(p => p != null && TorvemexCloud.FW_RELEASE_STATE.Equals(p.release_status));
			if (release == null) return null;

			return new Dictionary<string, string> { { "version", release.get_status }, { "firmware", release.firmware }, { "sha1", release.sha1 } };
		}

		/// <summary>
		/// 写真転送の準備.
		/// </summary>
		public static async Task<bool> PhotoTransferReady()
		{
			var res = await Command("transfer_ready");
			return res != null && res.Contains("pass");
		}

		/// <summary>
		/// 次の写真の情報. {fileLen, date, savename}、全て転送済みなら null.
		/// </summary>
		public static async Task<Dictionary<string, string>> PhotoTransferImageReady(string version)
		{
			var type = version.Equals(Instance.TORVEMEX_FW_0_6) ? e_Transfer.ITER_IMAGE : e_Transfer.ITER_IMAGE2;
			var res = await Command(type.ToString().ToLower());
			if (res == null) return null;

			var words = res.Split(' ');
			int count;
			if (!int.TryParse(words[1], out count) || count == 0) return null;

			var ready = new Dictionary<string, string> { { "fileLen", words[1] } };
			if (type == e_Transfer.ITER_IMAGE)
			{
				ready["date"] = null;
				ready["savename"] = words[2];
			}
			else
			{
				ready["date"] = words[2] + " " + words[3];
				ready["savename"] = words[4];
			}
			return ready;
		}

		/// <summary>
		/// 写真の送信開始. {buf: ヘッダーの後に届いたデータ, fileSize: ASCII 数字}、失敗は null.
		/// 成功した場合、リンクは PhotoTransferImage が終わるまで占有する.
		/// </summary>
		public static async Task<Dictionary<string, byte[]>> PhotoTransferImageStart()
		{
			await m_link.WaitAsync();
			var header = await ImageHeader();
			if (header == null) m_link.Release();
			return header;
		}

		private static async Task<Dictionary<string, byte[]>> ImageHeader()
		{
			Drain();
			Bluetooth.SendCmdClassic("image_start");
			var data = new List<byte>();
			for (int i = 0; i < REPLY_WAIT; i++)
			{
				await Task.Delay(100);
				var buf = Bluetooth.ReadClassic();
				if (buf != null) data.AddRange(buf);

				int end = data.IndexOf(0x0A);
				if (data.Count >= 2 && (data[0] != HEADER_LSB || data[1] != HEADER_MSB)) return null;
				if (end > 2)
				{
					return new Dictionary<string, byte[]> {
						{ "fileSize", data.Skip(2).Take(end - 2).ToArray() },
						{ "buf", data.Skip(end + 1).ToArray() },
					};
				}
			}
			return null;
		}

		/// <summary>
		/// 写真の残りを受信. size バイトの JPEG、途切れたら null.
		/// </summary>
		public static async Task<byte[]> PhotoTransferImage(byte[] buf, int size)
		{
			try
			{
				return await ImageBody(buf, size);
			}
			finally
			{
				m_link.Release();
			}
		}

		private static async Task<byte[]> ImageBody(byte[] buf, int size)
		{
			var data = new List<byte>(buf);
			int idle = 0;
			while (data.Count < size)
			{
				var chunk = Bluetooth.ReadClassic();
				if (chunk == null || chunk.Length == 0)
				{
					if (++idle > DATA_WAIT) return null;
					await Task.Delay(100);
					continue;
				}
				idle = 0;
				data.AddRange(chunk);
			}
			return data.Take(size).ToArray();
		}

		/// <summary>
		/// 電池残量 (%). 応答がなければ -1.
		/// </summary>
		public static async Task<int> GetBattery()
		{
			var res = await Command("get_battery");
			int battery;
			return res != null && int.TryParse(res.Substring("get_battery ".Length), out battery) ? battery : -1;
		}
	}
}

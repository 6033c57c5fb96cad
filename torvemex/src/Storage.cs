using System;
using Xamarin.Forms;


namespace torvemex
{
	/// <summary>
	/// ファイルメソッドを操作
	/// </summary>
	public class Storage
	{
	    /// <summary>
	    /// The path rule belongs to the platform implementation. These are thin forwards to it.
	    /// </summary>
	    public static string getStoragePath(e_StoragePath path)
	    {
            return DependencyService.Get<IStorage>().getStoragePath(path);
        }

		/// <summary>
		/// 書式を指定して一意なファイル名を取得
		/// </summary>
		/// <param name="format">ファイル名書式</param>
		/// <returns></returns>
		public static string getUniqueName(string format = "dd.MMM yyyy aahh:mm.ss")
		{
			return DependencyService.Get<IStorage>().getUniqueName(format);
		}

        /// <summary>
        /// ストレージに名前付きで保存します
        /// </summary>
		/// <param name="data">保存データ</param>
        /// <param name="path">保存場所</param>
		/// <param name="name">保存ファイル名</param>
        /// <param name="date">写真撮影日付</param>
		/// <param name="dateFomat">ファイル日付書式</param>
		/// <param name="backup">バックアップ</param>
		/// <returns></returns>
		public static bool write(byte[] data, e_StoragePath path, string name, string date=null, string dateFomat="yyyy:MM:dd HH:mm:ss", bool backup=false)
		{
			// Any existing file of this name is deleted first, so the write replaces it.
			delete(path, name);
			return DependencyService.Get<IStorage>().write(data, path, name, date, dateFomat, backup);
		}

        /// <summary>
        /// パスを指定してストレージに保存します
        /// </summary>
		/// <param name="data">保存データ</param>
		/// <param name="path">保存場所<例:/storage/emulated/0/Pictures/sample.jpg/></param>
		/// <param name="date">写真撮影日付</param>
		/// <param name="dateFomat">ファイル日付書式</param>
		/// <param name="backup">バックアップ</param>
		/// <returns></returns>
		public static bool write(byte[] data, string path, string date = null, string dateFomat = "yyyy:MM:dd HH:mm:ss", bool backup=false)
		{
			// The file at the path is deleted before writing, so an old file is gone even if the
			// write then fails.
			delete(path);
			return DependencyService.Get<IStorage>().write(data, path, date, dateFomat, backup);
		}

		/// <summary>
		/// パスを指定してストレージに保存します(ストリーム形式)
		/// </summary>
		/// <param name="data">保存データ</param>
		/// <param name="path">保存場所</param>
		/// <param name="backup">バックアップ</param>
		/// <returns></returns>
		public static bool WriteStream(byte[] data, string path, bool backup = false)
		{
			// The backup flag is accepted but not passed on.
			return DependencyService.Get<IStorage>().WriteStream(data, path);
		}

		/// <summary>
		/// ストレージに名前付きで保存します(ストリーム形式)
		/// </summary>
		/// <param name="data">保存データ</param>
		/// <param name="path">保存場所</param>
		/// <param name="name">保存ファイル名</param>
		/// <returns></returns>
		public static bool WriteStream(byte[] data, e_StoragePath path, string name)
		{
			return DependencyService.Get<IStorage>().WriteStream(data, path, name);
		}

		/// <summary>
		/// ストレージから読み出し
		/// </summary>
		/// <param name="path">保存場所</param>
		/// <param name="name">保存ファイル名</param>
		/// <returns></returns>
		public static byte[] read(e_StoragePath path, string name)
		{
			return DependencyService.Get<IStorage>().read(path, name);
		}

		/// <summary>
		/// パスを指定してストレージから読み出し
		/// </summary>
		/// <param name="path">保存場所</param>
		/// <returns></returns>
		public static byte[] read(string path)
		{
			return DependencyService.Get<IStorage>().read(path);
		}

		/// <summary>
		/// ストレージから削除
		/// </summary>
		/// <param name="path">保存場所</param>
		/// <param name="name">保存ファイル名</param>
		/// <returns></returns>
		public static bool delete(e_StoragePath path, string name)
		{
			return DependencyService.Get<IStorage>().delete(path, name);
		}
		/// <summary>
		/// パスを指定してストレージから削除
		/// </summary>
		/// <param name="path">保存場所</param>
		/// <returns></returns>
		public static bool delete(string path)
		{
			return DependencyService.Get<IStorage>().delete(path);
		}
		/// <summary>
		/// パスを指定してファイルリストを取得
		/// </summary>
		/// <param name="path">保存場所</param>
		/// <returns></returns>
		public static string[] fileList(e_StoragePath path)
		{
			// The platform list is sorted ordinally, so names in date formats sort by their text,
			// not by date.
			string[] list = DependencyService.Get<IStorage>().fileList(path);
			Array.Sort(list);
			return list;
		}
		/// <summary>
		/// パスを指定してファイルリストを取得
		/// </summary>
		/// <param name="path">保存場所</param>
		/// <returns></returns>
		public static string[] fileList(string path)
		{
			// The list is sorted in place before it is returned.
			string[] list = DependencyService.Get<IStorage>().fileList(path);
			Array.Sort(list);
			return list;
		}

        /// <summary>
        /// Android専用の画像加工アプリにインテントでパスを渡して起動する。
        /// 現時点では「Snapseed」を起動します。
        /// </summary>
        /// <param name="path">起動する画像のパス</param>
        public static void IntentImageEditor(string path)
        {
            DependencyService.Get<IStorage>().IntentImageEditor(path);
        }

        /// <summary>
        /// タイムスタンプ(yyyy:MM:dd HH:mm:ss)をexifに保存
        /// </summary>
        public static void FileWriteTimeStamp(string path, string timestamp, string format = "yyyy:MM:dd HH:mm:ss")
		{
			DependencyService.Get<IStorage>().FileWriteTimeStamp(path, timestamp, format);
		}

		/// <summary>
		/// タイムスタンプ(yyyy:MM:dd HH:mm:ss)をexifから読み出す
		/// </summary>
		public static string FileReadTimeStamp(string path, string format = "yyyy:MM:dd HH:mm:ss")
		{
			return DependencyService.Get<IStorage>().FileReadTimeStamp(path, format);
		}
	}
}

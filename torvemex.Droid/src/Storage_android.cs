/*
 * Carries out file storage for the shared code through IStorage. Logical locations (e_StoragePath)
 * are mapped to app-specific external directories, and the class reads, writes, appends to,
 * deletes and lists files there. Images written under the DCIM location are also registered with
 * the Android media store. initialize must be called first: it stores the context that path
 * resolution on KitKat and later and the gallery and intent helpers depend on, removes old
 * folders, and requests write permission. Most public methods come in pairs, where the
 * e_StoragePath overload builds a full path with getStoragePath and hands it to the string
 * overload.
 */
using System;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Java.IO;
using Java.Lang;
using Java.Text;
using Java.Util;
using System.Collections.Generic;
using Android.Content;
using System.IO;
using Android.Graphics;
using Android.Hardware;
using Android.App;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Database;
using Android.Content.PM;
using Android.Support.V4.Content;
using Xamarin.Forms;
using System.Text;
using File = Java.IO.File;
using Uri = Android.Net.Uri;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(torvemex.Droid.Storage_android))]
namespace torvemex.Droid
{

    public class Storage_android : IStorage
    {
        /// <summary>
        /// CACHE selects the external cache directory and FILE selects the external files directory
        /// in getStorageBasePath.
        /// </summary>
        private enum e_FileType { CACHE, FILE }
        /// <summary>
        /// Set by initialize. It is needed by getStorageBasePath on KitKat and later, by
        /// AddGalaryDB and by IntentImageEditor, and stays null until initialize runs.
        /// </summary>
        private static Context m_context;
        /// <summary>
        /// The package given write permission on the images content Uri before AddGalaryDB inserts
        /// a row.
        /// </summary>
        const string MEDIA_PROVIDER_PKG_NAME = "com.android.providers.media.MediaProvider";
        public static void initialize(Context context, Activity act)
        {
            m_context = context;

            // On KitKat and later the old "torvemex" and "chache" folders under external storage
            // are removed on every start; the instance methods write to the per-app directories
            // instead.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
            {
                // Only the two subfolders of the outer "torvemex" folder are removed; the outer
                // folder itself stays.
                var path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + File.Separator + "torvemex";
                var oldPath = path + File.Separator + "torvemex";
                var oldCachePath = path + File.Separator + "chache";
                Delete(oldPath);
                Delete(oldCachePath);
            }

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat &&
                ContextCompat.CheckSelfPermission(m_context, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                // Storageパーミッション要求.
                var PERMISSIONS = new[]
                {
                    Android.Manifest.Permission.WriteExternalStorage,
                };
                // The request is asynchronous. This method does not wait, and the user's answer
                // comes back to the activity with request code 0.
                ActivityCompat.RequestPermissions(act, PERMISSIONS, 0);
            }
        }

        /**
		 * 指定ディレクトリの指定拡張子のファイルをすべて削除する
		 * @param dir
		 * @param filter
		 */
        public static void Delete(File dir, FilenameFilter filter)
        {
            // A missing path or a plain file leaves nothing to do. The method is not recursive: it
            // deletes only direct children whose names pass the filter.
            if (!dir.Exists())
            {
                return;
            }

            if (!dir.IsDirectory)
            {
                return;
            }

            var filteredFile = dir.ListFiles(filter);
            foreach (var f in filteredFile)
            {
                // File.Delete returns false instead of throwing for a non-empty directory, so
                // matching subdirectories that hold files survive.
                f.Delete();
            }
        }

        public static void Delete(string path)
        {
            // Removes the path and, if it is a directory, everything under it.
            RecursivDelete(new File(path));
        }


        private static void RecursivDelete(File file)
        {
            if (!file.Exists())
            {
                return;
            }

            if (file.IsDirectory)
            {
                foreach (var f in file.ListFiles())
                {
                    // Children are deleted first so that each directory is empty by the time its
                    // own Delete runs.
                    RecursivDelete(f);
                }
            }
            try
            {
                // The result is ignored, so a file that cannot be removed is passed over without
                // notice.
                file.Delete();
            }
            catch (System.Exception e)
            {
            }
        }

        public bool write(byte[] data, e_StoragePath path, string name, string date, string dateFomat = "yyyy:MM:dd HH:mm:ss", bool backup = false)
        {
            // The name is used both to build the path and as the title of any gallery entry.
            File dist = new File(getStoragePath(path), name);
            return write(data, dist.AbsolutePath, name, date, dateFomat, backup);
        }

        public bool write(byte[] data, string path, string date, string dateFomat = "yyyy:MM:dd HH:mm:ss", bool backup = false)
        {
            // With no name, a gallery entry for a DCIM path gets an empty title and display name.
            return write(data, path, "", date, dateFomat, backup);
        }
        public bool write(byte[] data, string path, string name, string date, string dateFomat = "yyyy:MM:dd HH:mm:ss", bool backup = false)
        {
            File dist = new File(path);
            try
            {

                // Missing parent directories are created first. If Mkdirs fails or throws, the
                // method returns false before any file is opened.
                if (!dist.ParentFile.Exists())
                {
                    bool filecreate = false;
                    try
                    {
                        filecreate = dist.ParentFile.Mkdirs();
                    }
                    catch (System.Exception e)
                    {
                    }
                    if (!filecreate)
                    {
                        return false;
                    }
                }
                // Create truncates an existing file, so no old tail bytes are left behind.
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.FileStream(dist.AbsolutePath, System.IO.FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
                try
                {
                    bw.Write(data);

                    // A substring test, so any file under the DCIM base path, including
                    // subfolders, is registered. The date must match dateFomat; otherwise Parse
                    // throws and the method returns false even though the data is already on disk.
                    if (path.Contains(getStoragePath(e_StoragePath.DCIM)))
                    {
                        var sdf = new SimpleDateFormat(dateFomat);
                        Date d = sdf.Parse(date);
                        sdf.Format(d);
                        // Date.Time is in milliseconds. Dividing by 1000 gives the seconds that
                        // DateAdded and DateModified take.
                        AddGalaryDB(path, name, d.Time / 1000);
                    }
                }
                catch (System.Exception e)
                {
                    return false;
                }
                finally
                {
                    // Closing the writer also closes the FileStream it wraps, and runs before
                    // either return so the file is never left open.
                    bw.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool WriteStream(byte[] data, e_StoragePath path, string name) {
            File dist = new File(getStoragePath(path), name);
            // Unlike write, this appends, and it never registers anything with the gallery.
            return WriteStream(data, dist.AbsolutePath);
        }
        public bool WriteStream(byte[] data, string path)
        {
            File dist = new File(path);

            try
            {
                // ファイル作成
                if (!dist.ParentFile.Exists())
                {
                    bool filecreate = false;
                    try
                    {
                        filecreate = dist.ParentFile.Mkdirs();
                    }
                    catch (System.Exception e)
                    {
                    }
                    if (!filecreate)
                    {
                        return false;
                    }
                }


                // If the file exists, the new bytes go after the old ones, so repeated calls keep
                // growing it; otherwise a new file is created.
                if (System.IO.File.Exists(dist.AbsolutePath))
                {
                    using (var file = new System.IO.FileStream(dist.AbsolutePath, FileMode.Append))
                    {
                        file.Write(data,0,data.Length);
                    }
                }
                else
                {
                    using (var file = new System.IO.FileStream(dist.AbsolutePath, FileMode.Create))
                    {
                        file.Write(data, 0, data.Length);
                    }
                }

                    
            }
            catch
            {
                return false;
            }

            return true;
        }

        public byte[] read(e_StoragePath path, string name)
        {
            File file = new File(getStoragePath(path), name);
            return read(file.AbsolutePath);
        }

        /// <summary>
        /// Returns null when the file is missing or the read throws, and otherwise returns the
        /// whole file contents.
        /// </summary>
        public byte[] read(string path)
        {
            File read = new File(path);

            if (!read.Exists())
            {
                return null;
            }

            FileStream fs = null;
            MemoryStream ms = null;
            try
            {
                fs = new FileStream(path, FileMode.Open);
                ms = new MemoryStream();
                var offset = 0;
                var data = new byte[2048];
                do
                {
                    // Reads up to 2048 bytes per pass until Read returns 0. A 5000-byte file is
                    // read as 2048, 2048, 904 and then 0, and writing 0 bytes on the last pass
                    // adds nothing.
                    offset = fs.Read(data, 0, 2048);
                    ms.Write(data, 0, offset);
                } while (offset > 0);
                // ファイル読み込み終了
            }
            catch (System.Exception e)
            {
                return null;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

            return ms.ToArray();
        }

        public bool delete(e_StoragePath path, string name)
        {
            File file = new File(getStoragePath(path), name);
            return delete(file.AbsolutePath);
        }

        /// <summary>
        /// Returns false if nothing exists at the path or the delete throws, and true otherwise.
        /// </summary>
        public bool delete(string path)
        {
            File delete = new File(path);

            if (!delete.Exists())
            {
                return false;
            }
            try
            {
                System.IO.File.Delete(path);
            }
            catch (System.Exception e)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Each path ends with a separator so callers can append a file name directly; a value with
        /// no case gives "", which makes names resolve relative to the process directory.
        /// </summary>
        public string getStoragePath(e_StoragePath path)
        {
            // LIBRARY and CACHE return the base path itself, while the other cases add a
            // subfolder, as in base + "DCIM/". When the base is null, which happens below KitKat
            // with no path, LIBRARY and CACHE return null and the rest return just the folder
            // name.
            string s = "";
            switch (path)
            {
                case e_StoragePath.DOCUMENTS:
                    s = getStorageBasePath(e_FileType.FILE);
                    s += "Documents" + File.Separator;

                    break;

                case e_StoragePath.LIBRARY:
                    s = getStorageBasePath(e_FileType.FILE);
                    break;

                case e_StoragePath.CACHE:
                    s = getStorageBasePath(e_FileType.CACHE);
                    break;

                case e_StoragePath.DCIM:
                    s = getStorageBasePath(e_FileType.FILE);
                    s += "DCIM" + File.Separator;
                    break;

                case e_StoragePath.PICTRUES:
                    s = getStorageBasePath(e_FileType.FILE);
                    s += "Pictures" + File.Separator;
                    break;
                case e_StoragePath.BACKUP:
                    s = getStorageBasePath(e_FileType.FILE);
                    s += "Backup" + File.Separator;
                    break;
            }
            return s;
        }

        /// <summary>
        /// The package name, "_", then the current date in the format (English names), e.g.
        /// "pkg_13.Dec 2026 PM03:04.05".
        /// </summary>
        public string getUniqueName(string format = "dd.MMM yyyy aahh:mm.ss")
        {
            // Precise to the second with the default format, so two calls within the same second
            // return the same name.
            Date date = new Date();
            SimpleDateFormat df = new SimpleDateFormat(format, Java.Util.Locale.English);
            Android.Content.Context context = global::Xamarin.Forms.Forms.Context;
            string packageName = context.PackageManager.GetPackageInfo(context.PackageName, 0).PackageName;
            return packageName + "_" + df.Format(date);
        }

        /// <summary>
        /// Returns the directory with a trailing separator. It returns "" when KitKat or later
        /// offers no usable volume, and null for an unknown type or when a pre-KitKat path is null.
        /// </summary>
        private string getStorageBasePath(e_FileType type)
        {
            File[] pathes;
            if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {
                // Android 4.3以下
                pathes = new File[1];
                string sdpath;
                switch (type)
                {
                    case e_FileType.CACHE:
                        // GetExternalFilesDir("") is the app's "files" folder, and its parent is
                        // the app folder, so the cache is the "cache" folder beside "files".
                        sdpath = Application.Context.GetExternalFilesDir("").Parent + File.Separator + "cache";
                        break;
                    case e_FileType.FILE:
                        sdpath = Application.Context.GetExternalFilesDir("").AbsolutePath;
                        break;
                    default:
                        return null;
                }
                if (sdpath == null)
                {
                    return null;
                }
                pathes[0] = new File(sdpath);
            }
            else
            {
                switch (type)
                {
                    case e_FileType.CACHE:
                        // These arrays list the primary storage first and then any removable
                        // volumes.
                        pathes = m_context.GetExternalCacheDirs();
                        break;
                    case e_FileType.FILE:
                        pathes = m_context.GetExternalFilesDirs(null);
                        break;
                    default:
                        return null;
                }
                if (pathes == null || pathes.Length == 0)
                {
                    return "";
                }
            }

            foreach (var f in pathes)
            {
                // 取り出せないときはnullになるので注意
                if (f == null)
                {
                    continue;
                }
                // The first available entry wins, so primary storage is used whenever it is
                // mounted.
                return f.AbsolutePath + File.Separator;
            }
            return "";
        }

        public string[] fileList(e_StoragePath path)
        {

            // DCIM lists every image in the device's external media store, not just files in the
            // app's DCIM folder.
            if (path.Equals(e_StoragePath.DCIM))
            {
                return galaryList();
            }

            // Lists full paths of all files in the folder and its subfolders. A missing folder
            // gives an empty array.
            var directoryInfo = new System.IO.DirectoryInfo(getStoragePath(path));
            List<string> list = new List<string>();
            // ディレクトリ存在確認
            if (directoryInfo.Exists)
            {
                // 配下のファイルを取得
                FileInfo[] fileInfos = directoryInfo.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
                foreach (FileInfo fileInfo in fileInfos)
                {
                    list.Add(fileInfo.FullName);
                }
            }
            return list.ToArray();

        }

        public string[] fileList(string path)
        {
            // The same recursive listing for any directory path.
            var directoryInfo = new System.IO.DirectoryInfo(path);
            List<string> list = new List<string>();
            // ディレクトリ存在確認
            if (directoryInfo.Exists)
            {
                // 配下のファイルを取得
                FileInfo[] fileInfos = directoryInfo.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
                foreach (FileInfo fileInfo in fileInfos)
                {
                    list.Add(fileInfo.FullName);
                }
            }
            return list.ToArray();

        }

        private string[] galaryList()
        {
            List<string> list = new List<string>();

            // An empty result leaves IsAfterLast true at once, so the list comes back empty.
            ICursor cursor = Application.Context.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, null, null, null, null);
            int _dataColumn = cursor.GetColumnIndex(MediaStore.Images.ImageColumns.Data);
            int _nameColumn = cursor.GetColumnIndex(MediaStore.MediaColumns.DisplayName);
            cursor.MoveToFirst();

            while (!cursor.IsAfterLast)
            {
                // ファイルパスをリストに追加
                list.Add(cursor.GetString(_dataColumn));
                // カーソルを移動させる
                cursor.MoveToNext();
            }
            cursor.Close();
            return list.ToArray();
        }

        /// <summary>
        /// Registers a written file as a JPEG image, whatever its real content, with date as
        /// seconds since the epoch.
        /// </summary>
        private void AddGalaryDB(string path, string fileName,long date)
        {

            var contentValues = new ContentValues();
            contentValues.Put(MediaStore.MediaColumns.Title, fileName);
            contentValues.Put(MediaStore.MediaColumns.DisplayName, fileName);
            // The path of a file Uri is the absolute file path.
            contentValues.Put(MediaStore.MediaColumns.Data, Uri.FromFile(new File(path)).Path);
            contentValues.Put(MediaStore.MediaColumns.MimeType, "image/jpeg");
            contentValues.Put(MediaStore.MediaColumns.DateAdded, date);
            contentValues.Put(MediaStore.MediaColumns.DateModified, date);

            
            var resolver = Android.App.Application.Context.ContentResolver;
            try
            {
                m_context.GrantUriPermission(MEDIA_PROVIDER_PKG_NAME,
                    MediaStore.Images.Media.ExternalContentUri,
                    ActivityFlags.GrantWriteUriPermission);
                // Failures in the permission grant or the insert are swallowed, so the media scan
                // below still runs.
                resolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);
            } catch (System.Exception e)
            {
            }
            // Asks the media scanner to index the file as well, with no completion callback.
            MediaScannerConnection.ScanFile(m_context,
                                new string[] { path },
                                new string[] { "image/jpeg" },
                                null);

        }

        private void RemoveGalaryDB(string path, string fileName)
        {
            Context context = Application.Context;

            var contentValues = new ContentValues();
            var resolver = context.ContentResolver;
            contentValues.Put(MediaStore.MediaColumns.Title, fileName);
            contentValues.Put(MediaStore.MediaColumns.DisplayName, fileName);
            contentValues.Put(MediaStore.MediaColumns.Data, path);
            contentValues.Put(MediaStore.MediaColumns.MimeType, "image/jpeg");
            contentValues.Remove(fileName);
        }

        /// <summary>
        /// Opens the file in whichever app handles viewing PNG images, with read access granted
        /// through a content Uri.
        /// </summary>
        public void IntentImageEditor(string path)
        {
            File copyFile = new File(path);

            Intent intent = new Intent();
            //アクションを設定（インテントを起動する際の「インテントが起動する関連から呼ばれました」みたいなモノ
            intent.SetAction(Intent.ActionView);
            //MIUMEタイプ
            var uri = Android.Support.V4.Content.FileProvider.GetUriForFile(m_context, m_context.PackageName + ".fileprovider", copyFile);
            intent.SetDataAndType(uri, "image/png");
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            intent.PutExtra(Intent.ExtraStream, uri);
            m_context.StartActivity(intent);
        }

        public void FileWriteTimeStamp(string path, string timestamp = "", string format = "yyyy:MM:dd HH:mm:ss")
        {
            //必要なし　ファイル書き込み時に修正される
        }

        /// <summary>
        /// Formats the file's last-modified time with the default locale and time zone. A missing
        /// file gives LastModified 0, so the epoch is formatted.
        /// </summary>
        public string FileReadTimeStamp(string path, string format = "yyyy:MM:dd HH:mm:ss")
        {
            //以下の要素でファイル名を取得する
            File f = new File(path);
            SimpleDateFormat df = new SimpleDateFormat(format);
            //更新日付を取得
            Java.Util.Date d = new Java.Util.Date(f.LastModified()); // 更新日時（エポック秒)の取得

            return df.Format(d);
        }

        /// <summary>
        /// A name filter used with Delete(File, FilenameFilter).
        /// </summary>
        public class FilenameFilter : Java.Lang.Object, Java.IO.IFilenameFilter
        {

            //リスト化したい文字
            private readonly string m_prefix;
            //リスト化したい拡張子
            private readonly string m_ext;

            public FilenameFilter(string prefix, string ext)
            {
                m_prefix = prefix;
                m_ext = ext;
            }

            public bool Accept(File dir, string filename)
            {
                // Both tests are case-sensitive, and an empty prefix or extension matches any
                // name. With "img" and ".jpg", "img01.jpg" passes and "IMG01.jpg" does not.
                return filename.StartsWith(m_prefix) && filename.EndsWith(m_ext);

            }

        }
    }
}

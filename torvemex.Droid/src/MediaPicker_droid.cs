/*
 * Lets shared code pick a photo from the gallery or take one with the camera, then passes the
 * file's bytes and media type to an IImagePicker delegate. openGallery and openCamera store the
 * delegate in static state and start an activity on the context set by initialize.
 * OnMediaPickerActivityResult must then be called with that activity's result; it reads the chosen
 * URI on a background task. JPEG bytes go through PhotoRotate, which uses one temporary file to
 * read the EXIF orientation and to save an upright copy.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using torvemex.Droid;
using Java.IO;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Net;
using Android.Graphics;
using Android.Provider;
using Android.Database;
using Android.Content;
using Android.Util;
using Android.Media;
using Android.OS;
using Android.App;
using static Android.Manifest;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

[assembly: Dependency(typeof(MediaPicker_droid))]
namespace torvemex.Droid
{
    public class MediaPicker_droid : IMediaPicker
    {
        /// <summary>
        /// These request codes go to StartActivityForResult, but OnMediaPickerActivityResult never
        /// checks them, so both kinds of result take the same path.
        /// </summary>
        public static int REQUEST_GALLERY = 1;
        public static int REQUEST_CAMERA = 2;
        private static IImagePicker m_delegate;
        private static FormsAppCompatActivity m_context;
        /// <summary>
        /// Holds the URI of the row created for the camera to write into. It stays set after a
        /// capture and is used whenever a later result comes back without a URI.
        /// </summary>
        private static Uri m_imgUri;

        private const int SAMPLING_SIZE = 512;

        public static void initialize(FormsAppCompatActivity context)
        {
            m_context = context;
        }

        public void openGallery(IImagePicker d)
        {
            m_delegate = d;
            var intent = new Android.Content.Intent();
            intent.SetType("image/jpeg");
            // Uses ACTION_OPEN_DOCUMENT from KitKat on and ACTION_GET_CONTENT before it. The
            // openable category limits the results to items that can be opened as a stream.
            var action = Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat ? Intent.ActionOpenDocument : Intent.ActionGetContent;
            intent.SetAction(action);
            intent.AddCategory(Intent.CategoryOpenable);
            m_context.StartActivityForResult(Intent.CreateChooser(intent, "Select photo"), REQUEST_GALLERY);
        }

        public void openCamera(IImagePicker d)
        {
            m_delegate = d;
            var intent = new Android.Content.Intent(Android.Provider.MediaStore.ActionImageCapture);

            bool result = false;
            try
            {
                // An empty MediaStore row is created so the camera app has a URI to write the
                // photo into. Internal storage is tried first, and external storage only if that
                // insert throws.
                m_imgUri = m_context.ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.InternalContentUri, new Android.Content.ContentValues());
                result = true;
            }
            catch (System.Exception)
            {
                try
                {
                    m_imgUri = m_context.ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, new Android.Content.ContentValues());
                    result = true;
                }
                catch (System.Exception)
                {
                }
            }
            // If both inserts throw, no camera is started and the delegate is never called back.
            if (result)
            {
                intent.PutExtra(MediaStore.ExtraOutput, m_imgUri);
                m_context.StartActivityForResult(Intent.CreateChooser(intent, "select capture"), REQUEST_CAMERA);
            }
        }

        public static void OnMediaPickerActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // OnActionPicker is reported synchronously. The rest runs on a background task after a
            // 10 ms delay, so the delegate's later callbacks arrive off the calling thread.
            m_delegate.OnActionPicker();
            Task.Run(async () =>
            {
                await Task.Delay(10);
                if (resultCode == Result.Canceled)
                {
                    if (m_delegate != null)
                    {
                        m_delegate.OnImageSelectCancel();
                    }
                    return;
                }
                // A result code other than Ok or Canceled reports nothing to the delegate.
                if (resultCode == Result.Ok)
                {
                    Uri uri = data?.Data;
                    // When the result carries no URI, the stored camera URI is used instead; if
                    // neither exists, the delegate gets null and UNKNOWN.
                    if (uri == null || uri.ToString().Length <= 0)
                    {
                        if (m_imgUri == null || m_imgUri.ToString().Length <= 0)
                        {
                            m_delegate.OnImageSelect(null, e_MediaType.UNKNOWN);
                            return;
                        }
                        uri = m_imgUri;
                    }

                    var mediaType = e_MediaType.UNKNOWN;

                    byte[] bytes = null;
                    System.IO.Stream stream = null;
                    Java.IO.ByteArrayOutputStream baos = new ByteArrayOutputStream();
                    try
                    {
                        BitmapFactory.Options options = new BitmapFactory.Options();
                        // Decoding only the bounds reads the header for the MIME type and size
                        // without allocating any pixels.
                        options.InJustDecodeBounds = true;
                        stream = m_context.ContentResolver.OpenInputStream(uri);
                        BitmapFactory.DecodeStream(stream, null, options);
                        stream.Close();

                        string mime = options.OutMimeType;

                        // Only image/jpeg and image/png are read into bytes. Other image types end
                        // as UNKNOWN, and a video MIME gives MOVIE with null bytes.
                        if (mime != null && mime.StartsWith("image"))
                        {
                            if ("image/jpeg".Equals(mime))
                                mediaType = e_MediaType.JPG;
                            else if ("image/png".Equals(mime))
                                mediaType = e_MediaType.PNG;
                            else
                                mediaType = e_MediaType.UNKNOWN;

                            if (mediaType == e_MediaType.JPG || mediaType == e_MediaType.PNG)
                            {
                                // The first stream was closed after the bounds pass, so a new one
                                // is opened to read the whole file.
                                stream = m_context.ContentResolver.OpenInputStream(uri);
                                MemoryStream stream2 = new MemoryStream();
                                int n = 0;
                                int count = 0;
                                byte[] buf = new byte[2048];
                                // Read returns 0 at the end of the stream; that last pass writes
                                // nothing and ends the loop.
                                do
                                {
                                    n = stream.Read(buf, 0, 2048);
                                    count += n;
                                    stream2.Write(buf, 0, n);
                                }
                                while (n > 0);
                                bytes = stream2.ToArray();
                            }
                        }
                        else if (mime != null && mime.StartsWith("video"))
                        {
                            mediaType = e_MediaType.MOVIE;
                        }
                        else
                            mediaType = e_MediaType.UNKNOWN;
                        if( mediaType == e_MediaType.UNKNOWN)
                        {
                            m_delegate.OnImageSelect(null, mediaType);
                            return;
                        }

                        int width = options.OutWidth;
                        int height = options.OutHeight;
                    }
                    catch (System.Exception ex)
                    {
                        // A picture that cannot be read is reported like an unknown type.
                        m_delegate.OnImageSelect(null, e_MediaType.UNKNOWN);
                        return;
                    }
                    finally
                    {
                        // stream refers to whichever stream was opened last, so when the file was
                        // read this closes the second one.
                        if (stream != null)
                            stream.Close();
                        if (baos != null)
                            baos.Close();
                    }
                    // Only JPEG bytes are rotated; PNG bytes and the null bytes of MOVIE are
                    // passed on unchanged.
                    m_delegate.OnImageSelect(mediaType == e_MediaType.JPG?PhotoRotate(bytes):bytes, mediaType);
                }
            });
        }

        /// <summary>
        /// Returns the JPEG upright. The EXIF orientation is read from a temporary copy, the
        /// decoded bitmap is transformed by a matrix and re-encoded at quality 100, the file is
        /// saved with its orientation tag set to normal, and the new bytes are returned.
        /// </summary>
        static byte[] PhotoRotate(byte[] data)
        {
            // ExifInterface is built from a file path here, so the bytes are written to the temp
            // file first.
            WriteTempBuffer(data);
            var exif = new ExifInterface(DirPath().Path);
            RemoveTempBuffer();
            using (System.IO.Stream stream = new MemoryStream(data))
            {
                //アプリで使われるExifはOrientationだけ

                string orientation = exif.GetAttribute(ExifInterface.TagOrientation);
                Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
                matrix.Reset();
                // An upright image, or one without the tag, is returned unchanged, avoiding a lossy
                // re-encode.
                if (orientation == null || orientation.Equals(ExifInterface.OrientationNormal + ""))
                {
                    return data;
                }
                // The matrix follows the EXIF orientation codes: 2 mirrors horizontally, 3 turns
                // 180 degrees, and 4 mirrors vertically. 6 turns 90 degrees clockwise and 8 turns
                // 90 degrees counterclockwise, while 5 and 7 combine a quarter turn with a
                // vertical flip. An unrecognised value leaves the identity matrix, so the image is
                // only re-encoded.
                switch (orientation)
                {
                    case "2":
                        matrix.PostScale(-1, 1);
                        break;
                    case "3":
                        matrix.PostRotate(180);
                        break;
                    case "4":
                        matrix.PostScale(1, -1);
                        break;
                    case "5":
                        matrix.PostRotate(-90);
                        matrix.PostScale(1, -1);
                        break;
                    case "6":
                        matrix.PostRotate(90);
                        break;
                    case "7":
                        matrix.PostRotate(90);
                        matrix.PostScale(1, -1);
                        break;
                    case "8":
                        matrix.PostRotate(-90);
                        break;
                    case "1":
                        break;
                }
                Bitmap src = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                // A quarter turn swaps the output dimensions, so a 4000x3000 source becomes
                // 3000x4000; the true argument enables filtering.
                Bitmap bmp = Bitmap.CreateBitmap(src, 0, 0, src.Width, src.Height, matrix, true);

                using (var resizedBitmapStream = new MemoryStream())
                {
                    bmp.Compress(Bitmap.CompressFormat.Jpeg, 100, resizedBitmapStream);
                    // Compress writes no EXIF data, so the bytes go through the temp file to gain
                    // an orientation tag of normal before they are read back.
                    WriteTempBuffer(resizedBitmapStream.ToArray());
                    bmp.Recycle();
                    var exif2 = new ExifInterface(DirPath().Path);
                    exif2.SetAttribute(ExifInterface.TagOrientation, ExifInterface.OrientationNormal + "");
                    exif2.SaveAttributes();
                    var rotated = ReadTempBuffer();
                    RemoveTempBuffer();
                   return rotated;
                }
            }
        }

        static void WriteTempBuffer(byte[] data)
        {
            File file = DirPath();
            System.IO.File.WriteAllBytes(file.Path, data);
        }

        static byte[] ReadTempBuffer()
        {
            File file = DirPath();
            return System.IO.File.ReadAllBytes(file.Path);
        }

        static void RemoveTempBuffer()
        {
            File file = DirPath();
            if (file != null)
            {
                System.IO.File.Delete(file.Path);
            }
        }

        /// <summary>
        /// Returns the file "icon" in the app's external Pictures directory, creating the directory
        /// if it does not exist. Every temp-buffer call uses this same path, so each write must be
        /// read and removed before the next one.
        /// </summary>
        static File DirPath()
        {
            var dir = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            if (!dir.Exists())
            {
                dir.Mkdir();
            }
            return new File(dir, "icon");
        }
    }
}

/*
 * Small platform helpers for the shared code through IUtil: the network connection type, Base64
 * conversion, a share sheet for text and an image, and the app version. The context comes from
 * Xamarin.Forms or from the Android application, so Forms must be initialized before the
 * Forms.Context members are used. All four URL scheme methods return false without doing anything.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.App;
using Java.Util.Zip;
using Android.OS;
using System.IO;
using Android.Locations;
using Android.Database;
using Android.Support.V4.Graphics.Drawable;
using Android.Util;
using Xamarin.Forms;
using Java.IO;

[assembly: Xamarin.Forms.Dependency(typeof(torvemex.Droid.Util_android))]
namespace torvemex.Droid
{
    public class Util_android : IUtil
    {
        /// <summary>
        /// Result codes: 3 for no active network or a network that is not connected, 1 for Wi-Fi, 2
        /// for mobile, and 0 for a connected network of any other type.
        /// </summary>
        public int NetworkStateType()
        {
            ConnectivityManager cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo ni = cm.ActiveNetworkInfo;
            if (ni == null)
            {
                //ERR
                return 3;
            } else
            {
                if (ni.IsConnected)
                {
                    // The type names are upper case: "WIFI" and "MOBILE".
                    if (ni.TypeName.Contains("WIFI")) {
                        return 1;
                    } else if (ni.TypeName.Contains("MOBILE"))
                    {
                        return 2;
                    }
                }
                else
                {
                    return 3;
                }
            }
            return 0;
        }
        public string Buffer2Base64(byte[] buffer)
        {
            // Default flags insert a line break every 76 characters and at the end, so the string
            // is not a single line.
            return Android.Util.Base64.EncodeToString(buffer, Android.Util.Base64Flags.Default);
        }

        public byte[] Base642Buffer(string base64)
        {
            // Decoding with Default accepts the line breaks that Buffer2Base64 produces.
            return Android.Util.Base64.Decode(base64, Android.Util.Base64Flags.Default);
        }

        /// <summary>
        /// Offers the text and the image Uri to a chooser with an empty title, and grants read
        /// access on the Uri to the app the user picks.
        /// </summary>
        public void ShareImage(string text, string path)
        {
            // A content:// Uri from the app's FileProvider (a file:// Uri is refused from API 24).
            Android.Net.Uri uri = Android.Support.V4.Content.FileProvider.GetUriForFile(Forms.Context, Forms.Context.PackageName + ".fileprovider", new Java.IO.File(path));
            Intent intent = new Intent();
            intent.SetAction(Intent.ActionSend);
            // The declared type is text/plain, so the chooser offers apps that accept text even
            // though an image stream is attached.
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, text);
            intent.PutExtra(Intent.ExtraStream, uri);
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            global::Xamarin.Forms.Forms.Context.StartActivity(Intent.CreateChooser(intent, ""));
        }

        public string AppVersionName()
        {
            Android.Content.Context context = Xamarin.Forms.Forms.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }
        public string AppVersionCode()
        {
            Android.Content.Context context = Xamarin.Forms.Forms.Context;
            // VersionCode is an integer and is returned as its decimal string.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
        }

        /// <summary>
        /// This and the three methods below return false without doing anything.
        /// </summary>
        public bool UrlSchemeLine(string text, string path)
        {
            return false;
        }

        public bool UrlSchemeFB(string text, string path)
        {
            return false;
        }
        public bool UrlSchemeTW(string text, string path)
        {
            return false;
        }
        public bool UrlSchemeIG(string text, string path)
        {
            return false;
        }
    }
}

/*
 * Platform helpers for network state, Base64 conversion, app version, and sharing an image with
 * text through the system or a specific social app.
 */
using System;

namespace torvemex
{
    public enum e_OS
    {
        ANDROID_ONRY,
        IOS_ANDROID
    }
    public interface IUtil
    {
        int NetworkStateType();
        String Buffer2Base64(Byte[] buffer);

        Byte[] Base642Buffer(String base64);

        void ShareImage( String text, String path );

        String AppVersionName();
        String AppVersionCode();

        /// <summary>
        /// Each UrlScheme method reports its result as a bool.
        /// </summary>
        bool UrlSchemeLine(String text, String path);

        bool UrlSchemeFB(String text, String path);

        bool UrlSchemeTW(String text, String path);

        bool UrlSchemeIG(String text, String path);


    }
}

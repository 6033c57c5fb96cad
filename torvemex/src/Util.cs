/*
 * Gives shared code static access to platform services through DependencyService: network state,
 * base64 conversion of byte buffers, image sharing, app version strings, and share calls to LINE,
 * Facebook, Twitter and ig. Each method looks up IUtil on every call and returns its result
 * unchanged, so all behaviour, including failures, comes from the platform implementation.
 */
using Xamarin.Forms;

namespace torvemex
{
    //!< デバイス依存処理呼び出しスタティックClass
    public static class Util
    {
        //!< ネットワーク状態取得種別
        public enum e_NetworkStateType
        {
            /// <summary>
            /// With no explicit values, these members are numbered 0 to 3 in this order, so
            /// reordering them changes every number.
            /// </summary>
            NONE,       //!< 取得失敗
            WIFI,       //!< WIFI接続状態
            MOBILE,     //!< モバイル回線状態
            NONETWORK,  //!< ネットワークなし
        }

        //!< ネットワーク状態取得
        public static int NetworkStateType()
        {
            // Returns a plain int, not e_NetworkStateType, so callers must cast or compare it
            // against the enum's numeric values.
            return DependencyService.Get<IUtil>().NetworkStateType();
        }

        //!< 画像処理
        public static string Buffer2Base64(byte[] buffer)
        {
            return DependencyService.Get<IUtil>().Buffer2Base64(buffer);
        }

        //!< 画像処理
        public static byte[] Base642Buffer(string base64)
        {
            return DependencyService.Get<IUtil>().Base642Buffer(base64);
        }

        //!< 画像のシェア
        public static void ShareImage(string text, string path)
        {
            DependencyService.Get<IUtil>().ShareImage(text, path);
        }

        //!< アプリバージョン取得
        public static string AppVersionName()
        {
            return DependencyService.Get<IUtil>().AppVersionName();
        }

        //!< アプリビルド番号取得
        public static string AppVersionCode()
        {
            return DependencyService.Get<IUtil>().AppVersionCode();
        }

        //!< ソーシャルプラグイン LINE
        public static bool UrlSchemeLine(string text, string path)
        {
            // Each social share method passes text and path to the platform and returns its bool
            // as is.
            return DependencyService.Get<IUtil>().UrlSchemeLine(text,path);
        }

        //!< ソーシャルプラグイン Facebook
        public static bool UrlSchemeFB(string text, string path)
        {
            return DependencyService.Get<IUtil>().UrlSchemeFB(text, path);
        }

        //!< ソーシャルプラグイン Twitter
        public static bool UrlSchemeTW(string text, string path)
        {
            return DependencyService.Get<IUtil>().UrlSchemeTW(text,path);
        }

        //!< ソーシャルプラグイン ig
        public static bool UrlSchemeIG(string text, string path)
        {
            return DependencyService.Get<IUtil>().UrlSchemeIG(text, path);
        }

    }
}

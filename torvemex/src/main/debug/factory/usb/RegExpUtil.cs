using System.Text.RegularExpressions;

namespace torvemex.src.main.debug.factory.usb
{
    /// <summary>
    /// mf_test_fg (燃料ゲージ試験) の応答を行ごとに解析する。
    /// 1行 = "&lt;項目&gt; &lt;値1&gt; &lt;値2&gt; &lt;値3&gt; &lt;値4&gt;"。
    /// グループ1: 行全体 (表示用), 2: 項目名, 3〜6: 値。
    /// </summary>
    public class RegExpUtil
    {
        public static readonly RegExpUtil Singleton = new RegExpUtil();

        public static string Pattern = @"^((\S+)[ \t]+(-?\d+)[ \t]+(-?\d+)[ \t]+(-?\d+)[ \t]+(-?\d+))[ \t]*\r?$";

        public MatchCollection Matches(string pattern, string input)
        {
            return Regex.Matches(input, pattern, RegexOptions.Multiline);
        }
    }
}

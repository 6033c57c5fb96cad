/*
 * Holds four fixed strings as static read-only properties: two lines in the "get_status " form
 * that TorvemexCloud parses, and two version strings.
 */
namespace torvemex
{
	public class Instance
	{
	    public static string TORVEMEX_FW_ANDROID
	    {get{return "get_status 2";}}
	    public static string TORVEMEX_FW_ANDROID_IOS
	    {get{return "get_status 1";}}  
        public static string TORVEMEX_FW_0_6
        { get { return "0.6"; } }
        public static string TORVEMEX_FW_0_11
        { get { return "0.11"; } }

        public Instance()
        {
        }
    }
}

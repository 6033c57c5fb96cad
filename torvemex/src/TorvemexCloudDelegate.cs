/*
 * Callbacks for cloud requests: typed JSON success, file success, user response, already-done, and
 * two failure forms.
 */
namespace torvemex
{
	public interface TorvemexCloudDelegate
	{
		void OnSucess<T>(string url, T json) where T : class;
		void OnError( string url = "" );
		void OnSucessFile(string url, byte[] file);
		void OnFailure( string request = "" );
		void OnSucess( JsonResponceUser json, string request );
		void OnAlready( string request );
	}
}

/*
 * Static client for the cloud REST service and for device data. TorvemexCloudPost and the first
 * TorvemexCloudGet send a named request to URL_REST and parse the reply as JsonResponceUser. They
 * then hand it to responceCheck, which reports the outcome through the one delegate stored by
 * Delegate. That delegate must be registered before these calls, because their outcome paths
 * invoke it without a null check. The second TorvemexCloudGet and TorvemexCloudFile fetch paths
 * relative to URL_BASE, as typed JSON or as raw bytes. HasTorvemexStatus and
 * TorvemexUidFirebaseDatabaseUpload turn Bluetooth device data into dictionaries, and the latter
 * also writes it to Firebase.
 */
using Xamarin.Forms;
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using CoreTweet;

namespace torvemex
{
    public static class TorvemexCloud
    {
		//最新ファームのSHA-1取得先.
		public static string URL_FW{get{return Environment.GetEnvironmentVariable("TORVEMEX_FW_URL") ?? "https://cloud.photohub.example/static/fw/latest.json";}}

		//クラウドURL.
		public static string URL_BASE{
			// Read from the environment on every access, so each request sees the current override
			// or the built-in default; URL_REST works the same way.
			get{return Environment.GetEnvironmentVariable("TORVEMEX_CLOUD_URL") ?? "https://cloud.photohub.example";}
		}

        public static string FW_RELEASE_STATE {
            get { return "release"; }
        }

		//REST URL.
		public static string URL_REST {
			// Ends with "?" so that "request=" plus a request name can be appended directly.
			get { return Environment.GetEnvironmentVariable("TORVEMEX_REST_URL") ?? "https://api.photohub.example/rest/index.php?";}
		}
        public static string REQUEST_CREATEACCOUNT {
            get { return "createAccount"; }
        }
        public static string REQUEST_SNSLOGIN {
            get { return "loginsns"; }
        }
        public static string REQUEST_LOGIN {
            get { return "login"; }
        }
        public static string REQUEST_CREATEPHOTO
        {
            get { return "createPhoto"; }
        }
        public static string REQUEST_UPDATEACCOUNT {
            get { return "updateAccount"; }
        }

        /// <summary>
        /// Single shared receiver of every callback; a later Delegate call replaces the earlier
        /// one, so only the last registered receiver hears results.
        /// </summary>
        private static TorvemexCloudDelegate m_delegate;
        public static void Delegate(TorvemexCloudDelegate d){
            m_delegate = d;
        }
		/// <summary>
		/// T is not used, and the reply is always parsed as JsonResponceUser. The method returns
		/// true only when responceCheck sees HTTP 200 and a status containing "Success".
		/// </summary>
		public static async Task<bool> TorvemexCloudPost<T>(MultipartFormDataContent content, string request = "", string contentRequest = "") where T : class{
			using(var handler = new HttpClientHandler()){
				using (var client = new HttpClient(handler)){
                    string url = URL_REST;
                    // Request "login" gives URL_REST + "request=login". With an empty request the
                    // form goes to bare URL_REST and the outcome is reported under contentRequest
                    // instead.
                    if (!request.Equals(""))
                    {
                        url = URL_REST + "request=" + request;
                    }
                    HttpResponseMessage response = await client.PostAsync(url, content);
                    var statusCode = response.StatusCode;
					var result = await response.Content.ReadAsStringAsync();
					try{
                        JsonResponceUser jsonResponce = JsonConvert.DeserializeObject<JsonResponceUser>(result);
                        if (jsonResponce == null)
                        {
                            m_delegate.OnError(request);
                            return false;
                        }
                        if (!request.Equals(""))
                        {
                            return responceCheck(statusCode, jsonResponce.status, jsonResponce, request);
                        }
                        else
                        {
                            return responceCheck(statusCode, jsonResponce.status, jsonResponce, contentRequest);
                        }

					}catch(Exception e){
                        // Parse or callback exceptions report OnError with request, which is empty
                        // when only contentRequest was given.
                        m_delegate.OnError(request);
                        return false;
					}
				}
			}
		}

        /// <summary>
        /// The type parameter and reply are not used; the result is only the success flag.
        /// </summary>
        public static async Task<bool> TorvemexCloudGet<T>(string param, string request = "", T reply = null) where T : class
        {
            using (var handler = new HttpClientHandler())
            {
                HttpClient client = new HttpClient(handler);
                client.BaseAddress = new Uri(URL_BASE);
                using (client)
				{
                    string url = URL_REST;
                    if (!request.Equals(""))
                    {
                        // param is appended verbatim, so request "login" with param "&id=5" ends
                        // in "request=login&id=5".
                        url = URL_REST + "request=" + request + param;
                    }
                    HttpResponseMessage response = await client.GetAsync(url);
                    var statusCode = response.StatusCode;
                    var result = await response.Content.ReadAsStringAsync();
                    JsonResponceUser jsonResponce = JsonConvert.DeserializeObject<JsonResponceUser>(result);
                    try
                    {
                        if (jsonResponce == null)
                        {
                            m_delegate.OnError(request);
                            return false;
                        }
                        return responceCheck(statusCode, jsonResponce.status, jsonResponce, request);
                    }
                    catch (Exception e)
                    {
                        m_delegate.OnError(request);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for HTTP 200 with a status containing "Success", reported with the
        /// reply through OnSucess; "Already" goes to OnAlready and "Failure" to OnFailure, any other
        /// status or HTTP code calls OnError.
        /// </summary>
        private static bool responceCheck(System.Net.HttpStatusCode code, string status,JsonResponceUser json,  string request = "")
		{
            if (code.Equals(System.Net.HttpStatusCode.OK))
            {
                // Tests run in this order on substrings, so a status such as "SuccessAlready"
                // counts as success. A null status throws here, and the caller's catch turns that
                // into OnError.
                if (status.Contains("Success"))
                {
                    m_delegate.OnSucess(json, request);
                    return true;
                }
                else if (status.Contains("Already"))
                {
                    m_delegate.OnAlready(request);
                }
                else if (status.Contains("Failure"))
                {
                    m_delegate.OnFailure(request);
                }
                else
                {
                    m_delegate.OnError(request);
                }
            }
            else
            {
                m_delegate.OnError(request);
            }
            return false;
		}

        /// <summary>
        /// With a single string argument, C# overload resolution picks this overload over the one
        /// with optional parameters. A relative url is resolved against URL_BASE.
        /// </summary>
        public static async Task<T> TorvemexCloudGet<T>(string url) where T : class
		{
			try
			{
				using (var handler = new HttpClientHandler())
				{
					using (HttpClient client = new HttpClient(handler) { BaseAddress = new Uri(URL_BASE) })
                    {
                        HttpResponseMessage response = await client.GetAsync(url);
                        // Non-200 replies go to OnFailure with the url, whereas the REST methods
                        // report them through OnError.
                        if (!(response.StatusCode.Equals(System.Net.HttpStatusCode.OK)))
                        {
                            m_delegate.OnFailure(url);
                            return null;
                        }
                        else
                        {
                            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                        }
                    }
				}
			}
			catch (Exception e)
			{
                // Exceptions, including a body that cannot be read as T, return null without any
                // delegate callback.
                return null;
			}
		}

		/// <summary>
		/// Same flow as the typed GET, but returns the body bytes. It returns null on non-200
		/// (after OnFailure) or on any exception.
		/// </summary>
		public static async Task<byte[]> TorvemexCloudFile(string url){
			try
			{
				using (var handler = new HttpClientHandler())
				{
					using (HttpClient client = new HttpClient(handler) { BaseAddress = new Uri(URL_BASE) })
                    {
                        HttpResponseMessage response = await client.GetAsync(url);
                        if (!(response.StatusCode.Equals(System.Net. HttpStatusCode.OK)))
                        {
                            m_delegate.OnFailure(url);
                            return null;
                        }
                        else
                        {
                            return await response.Content.ReadAsByteArrayAsync();
                        }
                    }
				}
			}
			catch (Exception e)
			{
                return null;
			}
		}

        /// <summary>
        /// 接続中の TORVEMEX の状態. ["Battery"] は電池残量 (%)、届かなければ null.
        /// </summary>
        public static async Task<Dictionary<string, int>> HasTorvemexStatus()
        {
            // Returns null before any device query when Bluetooth.IsConnectClassic is false.
            if (!Bluetooth.IsConnectClassic()) return null;
            int battery = await UtilBt.GetBattery();
            // A negative value from UtilBt.GetBattery counts as no answer; 0 is still returned as
            // a reading.
            return battery < 0 ? null : new Dictionary<string, int> { { "Battery", battery } };
        }

        /// <summary>
        /// Parses the device's text replies and stores uid and version under "torvemex_fw"; returns
        /// null and stores nothing if either key is missing.
        /// </summary>
        public static Dictionary<string, string> TorvemexUidFirebaseDatabaseUpload(string statusText, string uidText){
            //取得した情報でFirebaseに保存する
            string version = TextSubString(statusText, "get_status ");
            // Both texts are searched line by line, so statusText "ok\nget_status 0.11" yields
            // version "0.11".
            string uid = TextSubString(uidText, "get_uid ");
            if (version == null || uid == null){
                return null;
            }

            Dictionary<string, string> upValue = new Dictionary<string, string>();
            upValue.Add("uid", uid);
            upValue.Add("version", version);

            // Stored under "torvemex_fw" and keyed by the parsed uid.
            FirebaseDatabase.SetValue("torvemex_fw", uid, upValue);
            return upValue;
        }

        /// <summary>
        /// Returns the rest of the first line that contains tgt, starting right after it, or null
        /// when no line does. For text "x\nget_uid AB12" and tgt "get_uid ", the index is 0, so
        /// Substring(8, 12 - 8) gives "AB12".
        /// </summary>
        private static string TextSubString(string text, string tgt){
            string[] lines = text.Split('\n');
            foreach (string line in lines){
                int index = line.IndexOf(tgt);
                if (index != -1){
                    return line.Substring(index + tgt.Length, line.Length - index - tgt.Length);
                }
            }
            return null;
        }
    }
}

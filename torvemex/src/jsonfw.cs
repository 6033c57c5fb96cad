/*
 * Json.NET model of a firmware descriptor, with keys taken from the JsonProperty names. It holds
 * per-platform arrays of firmware entries, each with a name, SHA-1, expected status text, optional
 * binary and release state. It also carries device reply texts and a firmware version.
 */
using Newtonsoft.Json;

namespace torvemex
{
    [JsonObject("FwParams")]
    public class JsonFW
    {
        public class param{
            [JsonProperty("firmware")]
            public string firmware{get;set;}
            [JsonProperty("sha1")]
            public string sha1{get;set;}
            [JsonProperty("get_status")]
            public string get_status{get;set;}
            /// <summary>
            /// Json.NET reads a base64 JSON string into this array; it stays null when the key is
            /// absent.
            /// </summary>
            [JsonProperty("fwbin")]
			public byte[] fwbin{get;set;}
            /// <summary>
            /// Mapped from the JSON key "status", compared against TorvemexCloud.FW_RELEASE_STATE.
            /// </summary>
            [JsonProperty("status")]
            public string release_status { get; set; }

			public param() {
                this.firmware = "";
                this.sha1 = "";
                this.get_status = "";
				this.fwbin = null;
                this.release_status = "";
			}
        }

        public static string NAME{
            get{return "FW";}
        }
        [JsonProperty("android")]
        public param[] android { get; set; }
        [JsonProperty("ios")]
        public param[] ios { get; set; }
        [JsonProperty("get_status")]
        public string get_status { get; set; }
        [JsonProperty("get_resolution")]
        public string get_resolution { get; set; }
        [JsonProperty("get_uid")]
        public string get_uid { get; set; }
        [JsonProperty("firmware_version")]
        public string firmware_version { get; set; }

        public JsonFW()
        {
            // One default entry per platform keeps android[0] and ios[0] in range on an instance
            // made without JSON; deserialized arrays replace these.
            android = new param[1];
			android[0] = new param();
            ios = new param[1];
			ios[0] = new param();
			this.get_status = "";
			this.get_resolution = "";
			this.get_uid = "";
			// Defaults to "----" rather than the empty string the other fields get.
			this.firmware_version = "----";
        }
    }
}

/*
 * Json.NET model of a Bluetooth device entry with five string fields under explicit JSON keys.
 */
using Newtonsoft.Json;

namespace torvemex
{
    [JsonObject("bluetooth")]
    public class jsonBluetooth
    {

		public static string NAME{
			get{return "BLUETOOTH";}
		}

		[JsonProperty("Name")]
		public string Name {get;set;}
		[JsonProperty("Adress")]
		public string Adress {get;set;}
		[JsonProperty("Pin")]
		public string Pin {get;set;}
		[JsonProperty("Rssi")]
		public string Rssi {get;set;}
        [JsonProperty("Fw")]
        public string Fw {get;set;}

		/// <summary>
		/// All fields start as "", so keys missing from the JSON leave empty strings rather than
		/// null.
		/// </summary>
		public jsonBluetooth(){
			this.Name = "";
			this.Adress = "";
			this.Pin = "";
			this.Rssi = "";
            this.Fw = "";
		}

    }
}

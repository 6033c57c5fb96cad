/*
 * Json.NET model of a photo upload list: each Option holds a file name, a path, a comment and
 * three boolean flags.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace torvemex
{
    [JsonObject("PhotoCloudUpList")]
    public class JsonPhotoCloudUpList
    { 

		public static string NAME{
			get{return "LIST";}
		}

		public class Option{
			public string fileName{get;set;}
			public string filePath{get;set;}
			public bool tw{get;set;}
			public bool fb{get;set;}
			public bool fv{get;set;}

			public string comment{get;set;}

			public Option(){
				this.fileName = "";
				this.filePath = "";
				this.comment = "";
				this.tw = false;
				this.fb = false;
				this.fv = false;
			}
		}

		public List<Option> list{get;set;}

		/// <summary>
		/// Starts empty, so an instance made without JSON, or from JSON lacking "list", has no null
		/// list.
		/// </summary>
		public JsonPhotoCloudUpList(){
			this.list = new List<Option>();
		}
    }
}

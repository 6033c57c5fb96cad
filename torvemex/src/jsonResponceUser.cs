/*
 * Json.NET model of the REST reply that TorvemexCloud parses. It carries status and msg, plus an
 * optional user record in data and a photo record in result, all as strings. responceCheck
 * searches status for "Success", "Already" or "Failure".
 */
using Newtonsoft.Json;

namespace torvemex
{
	[JsonObject("ResponceUser")]
    public class JsonResponceUser
    {
		public class ResponceDate{
			public string userid{get;set;}
			public string emailadress{get;set;}
			public string username{get;set;}
			public string displayname{get;set;}
			public string displayphoto{get;set;}
		}

		public class ResponcePhotoDate{
			public string photoid{get;set;}
			public string userid{get;set;}
			public string photopath{get;set;}
			public string photocomment{get;set;}
			public string exifdata{get;set;}
			public string thumbnailpath{get;set;}
			public string shared{get;set;}
			public string deleted{get;set;}
			public string date{get;set;}
			public string label{get;set;}
		}

		public string status{get;set;}
		public string msg{get;set;}
		public ResponceDate data{get;set;}
		public ResponcePhotoDate result{get;set;}
    }
}

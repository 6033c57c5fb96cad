/*
 * Json.NET model of a user reply: status and msg strings plus a nested user record, with property
 * names serving as JSON keys.
 */
using Newtonsoft.Json;

namespace torvemex
{
	public static class cloudResponse
	{
		public class userData{
            public string status { get; set; }
            public string msg { get; set; }
            public userParam data { get; set; }
            public class userParam{
                public string userid { get; set; }
                public string emailadress { get; set; }
                public string username { get; set; }
                public string displayname { get; set; }
                public string displayphoto { get; set; }
            }

		}

	}
}

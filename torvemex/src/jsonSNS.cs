using Newtonsoft.Json;

namespace torvemex
{
    /// <summary>
    /// SNS情報
    /// </summary>
    [JsonObject("jsonSNS")]
    public class jsonSNS
    {
        /// <value>The facebook.</value>
        public static string Facebook{get{return "fb";}}
        /// <value>The twitter.</value>
        public static string Twitter{get{return "tw";}}


		/// <summary>
		/// アクセストークン
		/// </summary>
		/// <value>The accesstoken.</value>
        [JsonProperty(PropertyName = "Accesstoken")]
        public string Accesstoken { get; set; }

		/// <summary>
		/// アクセストークンSecret
		/// </summary>
		/// <value>The access toke secret.</value>
        [JsonProperty(PropertyName = "AccessTokeSecret")]
        public string AccessTokeSecret { get; set; }

		/// <summary>
		/// 認証暗号PIN
		/// </summary>
		/// <value>The PIN.</value>
        [JsonProperty(PropertyName = "PIN")]
        public string PIN { get; set; }

		/// <summary>
		/// 名前
		/// </summary>
		/// <value>The name.</value>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

		/// <summary>
		/// ID
		/// </summary>
		/// <value>The identifier.</value>
        [JsonProperty(PropertyName = "ID")]
        public string ID { get; set; }

		/// <summary>
		/// メルアド
		/// </summary>
		/// <value>The email.</value>
        [JsonProperty(PropertyName = "Email")]
        public string Email { get; set; }

		/// <summary>
		/// アイコンアドレス
		/// </summary>
		/// <value>The icon URL.</value>
        [JsonProperty(PropertyName = "IconUrl")]
        public string IconUrl { get; set; }

		/// <summary>
		/// アイコン
		/// </summary>
		/// <value>The icon.</value>
        [JsonProperty(PropertyName = "Icon")]
        public byte[] Icon { get; set; }


		public jsonSNS()
		{

			// Token, secret and PIN start as a single space, not "". A test against "" does not
			// see a fresh instance as blank; a blank test has to trim or use IsNullOrWhiteSpace.
			Accesstoken = " ";
			AccessTokeSecret = " ";
			PIN = " ";

			// Name, ID and IconUrl also start as a single space, so the same blank test applies to
			// them.
			Name = " ";
			ID = " ";
			IconUrl = " ";
			ID = " ";

			// Icon stays null until bytes are assigned, so readers must check for null before use.
			Icon = null;
		}

	}
}

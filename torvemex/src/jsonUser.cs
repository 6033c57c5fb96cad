using Newtonsoft.Json;

namespace torvemex
{
    /// <summary>
    /// ユーザー情報
    /// </summary>
    [JsonObject("jsonUser")]
    public class jsonUser
    {

        /// <summary>
        /// Storage name under which jsonProfile reads, writes and deletes the serialized user in
        /// the documents area.
        /// </summary>
        public static string NAME{ get{ return "USER";}}
        public static string ICON {get{return "USER_ICON";}}


    	/// <summary>
    	/// ユーザーID
    	/// </summary>
    	/// <value>The user identifier.</value>
    	[JsonProperty(PropertyName = "UserId")]
    	public string UserId { get; set; }
    	/// <summary>
    	/// ユーザーの名前
    	/// </summary>
    	/// <value>The name of the user.</value>
    	[JsonProperty(PropertyName = "UserName")]
    	public string UserName { get; set; }
    	/// <summary>
    	/// 電話番号
    	/// </summary>
    	/// <value>The phone number.</value>
    	[JsonProperty(PropertyName = "PhoneNumber")]
    	public string PhoneNumber { get; set; }
    	/// <summary>
    	/// メールアドレス
    	/// </summary>
    	/// <value>The mail.</value>
    	[JsonProperty(PropertyName = "Mail")]
    	public string Mail { get; set; }
    	/// <summary>
    	/// 身長
    	/// </summary>
    	/// <value>The height.</value>
    	[JsonProperty(PropertyName = "Height")]
    	public string Height { get; set; }
    	/// <summary>
    	/// 所在地
    	/// </summary>
    	/// <value>The place.</value>
    	[JsonProperty(PropertyName = "Place")]
    	public string Place { get; set; }
        /// <summary>
        /// メモ
        /// </summary>
        /// <value>The memo.</value>
        [JsonProperty(PropertyName = "Memo")]
        public string Memo { get; set; }
        /// <summary>
        /// FacebookのId
        /// </summary>
        /// <value>The Facebook id.</value>
        [JsonProperty(PropertyName = "UserFB")]
        public string UserFB { get; set; }
        /// <summary>
        /// TwitterのId
        /// </summary>
        /// <value>The Twitter id.</value>
        [JsonProperty(PropertyName = "UserTW")]
        public string UserTW { get; set; }
        /// <summary>
        /// TorvemexのId
        /// </summary>
        /// <value>The Torvemex id.</value>
        [JsonProperty(PropertyName = "UserBL")]
        public string UserBL { get; set; }

	    /// <summary>
	    /// Strings start as "" rather than null. jsonProfile calls Equals("") on UserName, UserFB
	    /// and UserTW and treats "" as not yet set, so those must not be null on a new instance.
	    /// </summary>
	    public jsonUser()
        {
            UserId = "";
            UserName = "";
            PhoneNumber = "";
            Height = "";
            Mail = "";
            Memo = "";
            Place = "";

            // The linked-account ids start empty. A Facebook or Twitter write in jsonProfile fills
            // its id only while it is "" or when the write forces an update.
            UserFB = "";
            UserTW = "";
            UserBL = "";
		}
	}
}

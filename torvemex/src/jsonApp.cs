using Newtonsoft.Json;

namespace torvemex
{
	/// <summary>
	/// Json app.
	/// </summary>
	[JsonObject("jsonApp")]
	public class jsonApp
	{
		/// <summary>
		/// アプリ設定
		/// </summary>
		/// <value>The name.</value>
		public static string NAME{ get{ return "APP"; }}

		/// <summary>
		/// 初回起動
		/// </summary>
		/// <value><c>true</c> if first boot; otherwise, <c>false</c>.</value>
		[JsonProperty(PropertyName = "FirstBoot")]
		public bool FirstBoot{ get; set;}

		/// <summary>
		/// 利用規約同意
		/// </summary>
		/// <value><c>true</c> if contract; otherwise, <c>false</c>.</value>
		[JsonProperty(PropertyName = "Contract")]
		public bool Contract{ get; set;}

        /// <summary>
        /// A new instance reads as false for both flags. Json.NET builds through this constructor,
        /// so JSON lacking a property also leaves it false.
        /// </summary>
        public jsonApp()
        {
            FirstBoot = false;
            Contract = false;
        }
	}
}

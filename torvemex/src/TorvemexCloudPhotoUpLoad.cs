using System.Net.Http;
using Newtonsoft.Json;
using CoreTweet;
using Xamarin.Forms;

namespace torvemex
{
	/// <summary>
	/// Has no members yet; upload calls go through TorvemexCloud.
	/// </summary>
	public class TorvemexCloudPhotoUpLoad
	{
		public TorvemexCloudPhotoUpLoad(){

		}
	}
}

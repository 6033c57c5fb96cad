/*
 * Lazily created singleton that gets the device position through the Geolocator plugin and turns
 * coordinates into address parts through the Google Geocoding web API. Both operations run on
 * background tasks and return at once. Results reach listeners through the OnReverceLocation and
 * OnReverceGeocode events, raised on those tasks, and are also kept in the static GeoLocations and
 * GeoAdress dictionaries. Initialize must supply the API key before ReverceGeocode does anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using System.Net.Http;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace torvemex
{
	public class Geocoder
	{
		public delegate void d_OnReverceLocation(double latitude, double longitude);
		public delegate void d_OnReverceGeocode(Dictionary<string, string> geoResult);


		private IGeolocator m_geoLocation;
		private Position m_geoPositon;

		public event d_OnReverceLocation OnReverceLocation;
		public event d_OnReverceGeocode OnReverceGeocode;

		private static Geocoder m_instance;
		/// <summary>
		/// Created on first access; later accesses return the same object.
		/// </summary>
		public static Geocoder Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new Geocoder();
				}
				return m_instance;
			}
		}

		string GoogleMapsApiKey = null;

		/// <summary>
		/// 起動時に一度、GoogleMapsのAPIKeyを登録してください。
		/// </summary>
		/// <param name="googleMapsApiKey"></param>
		public void Initialize(string googleMapsApiKey)
		{
			GoogleMapsApiKey = googleMapsApiKey;
		}

		/// <summary>
		/// 現在位置を逆ジオコーディング
		/// </summary>
		public void ReverceLocation()
		{
			Task.Run(async () => {
				try
				{
					// Waits up to 10 s for a fix. Any failure stores the fallback coordinates
					// below without raising OnReverceLocation.
					m_geoPositon = await m_geoLocation.GetPositionAsync(TimeSpan.FromSeconds(10));
					GeoLocations = new Dictionary<string, double>(2);
					GeoLocations["lat"] = m_geoPositon.Latitude;
					GeoLocations["lug"] = m_geoPositon.Longitude;
					this.OnReverceLocation?.Invoke(m_geoPositon.Latitude, m_geoPositon.Longitude);
				}
				catch (System.Exception ex)
				{
					// 取得できない場合は既定の位置
					GeoLocations = new Dictionary<string, double>(2);
					GeoLocations["lat"] = 35.746511;
					GeoLocations["lug"] = 139.482412;
				}
			});
		}


		/// <summary>
		/// Shared across all instances; keys are the first type name of each address component.
		/// </summary>
		public static Dictionary<string, string> GeoAdress { get; set; }
		/// <summary>
		/// Holds "lat" and "lug" entries; stays null until a ReverceLocation task finishes.
		/// </summary>
		public static Dictionary<string, double> GeoLocations { get; set; }


		public Geocoder()
		{
			InitGeoLocation();
		}

		private void InitGeoLocation()
		{
			m_geoLocation = CrossGeolocator.Current;
			m_geoLocation.DesiredAccuracy = 50;
		}


		/// <summary>
		/// 指定の緯度経度を逆ジオコーディング
		/// </summary>
		/// <param name="lat"></param>
		/// <param name="lng"></param>
		public void ReverceGeocode(double lat, double lng)
		{
			// Without a key it returns silently and no event is raised.
			if (GoogleMapsApiKey == null)
			{
				return;
			}

			Task.Run(async () =>
			{
				var type = "administrative_area_level_1";
				var language = "en";
				var key = GoogleMapsApiKey;

				var http = new HttpClient();
				// Asks for results of type administrative_area_level_1 in English; the
				// GOOGLE_GEOCODE_URL environment variable, when set, replaces the default
				// endpoint.
				var url = String.Format((Environment.GetEnvironmentVariable("GOOGLE_GEOCODE_URL") ?? "https://maps.googleapis.com/maps/api/geocode/json") + "?latlng={0},{1}&result_type={2}&language={3}&key={4}", lat, lng, type, language, key);
				var data = await http.GetByteArrayAsync(url);
				var text = Encoding.UTF8.GetString(data, 0, data.Length);


				JObject jo = null;
				try
				{
					// A parse failure leaves jo null, so status is null and the parsing step is
					// skipped.
					jo = JObject.Parse(text);
				}
				catch (Exception ex)
				{ }

				var status = jo?.SelectToken("status")?.Value<string>();

				//住所コンポーネントを解析
				if ("OK".Equals(status))
				{
					var components = jo.SelectToken("results");
					foreach (JToken component in components)
					{
						var acs = (JArray)component.SelectToken("address_components");
						// A new dictionary is made for each result, so after the loop GeoAdress
						// holds only the last result's components.
						GeoAdress = new Dictionary<string, string>(acs.Count);
						foreach (var ac in acs)
						{
							foreach (var a in (JArray)ac.SelectToken("types"))
							{
								var t = a?.Value<string>();
								GeoAdress[t] = ac.SelectToken("long_name").Value<string>();
								// Only the first type names the entry: a component with types
								// administrative_area_level_1 and political is stored once, under
								// administrative_area_level_1.
								break;
							}
						}
					}
				}
				// Raised whatever the status, with whatever GeoAdress holds, which may be null or
				// from an earlier call.
				this.OnReverceGeocode?.Invoke(GeoAdress);
			});
		}
	}
}

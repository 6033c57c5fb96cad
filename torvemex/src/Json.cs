/*
 * Converts between byte buffers and objects using Newtonsoft JSON with UTF-8 text.
 */
using System;
using System.Text;

using Newtonsoft.Json;


namespace torvemex
{
	public class Json
	{
		/// <summary>
		/// Returns value when buf is null or deserialization throws. The result is typed Object, so
		/// callers must cast it to T.
		/// </summary>
		public static Object buf2Json<T>(byte[] buf, T value = null) where T : class
		{
			Object ret;
			if (buf != null)
			{
				try
				{
					ret = JsonConvert.DeserializeObject<T>(Encoding.GetEncoding("UTF-8").GetString(buf, 0, buf.Length));
				}
				catch (Exception ex)
				{
					ret = value;
				}
			}
			else
			{
				ret = value;
			}
			return ret;
		}

		public static byte[] json2Buf(Object obj)
		{
			return Encoding.GetEncoding("UTF-8").GetBytes(JsonConvert.SerializeObject(obj));
		}
	}
}

using Newtonsoft.Json;

namespace Zenmetor.JSON
{
	/// <summary>
	/// Encodes objects to JSON text and back, through Newtonsoft.Json: public fields and properties,
	/// enums as their names, nulls left out.
	/// </summary>
	public static class JSONCodec
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() },
		};

		public static string Encode(object value)
		{
			return JsonConvert.SerializeObject(value, settings);
		}

		public static T Decode<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}
	}
}

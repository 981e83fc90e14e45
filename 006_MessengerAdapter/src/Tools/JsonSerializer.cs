/*
 * Converts objects to and from JSON with DataContractJsonSerializer, writing dictionaries as plain
 * JSON objects.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace MessengerAdapter.Tools
{
	class JsonSerializer
	{
		public static T Deserialize<T>(string json)
		{
			var mySettings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };
			var serializer = new DataContractJsonSerializer(typeof(T), mySettings);
			var memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(json));
			T result = default(T);
			try
			{
				// Malformed or mismatched JSON raises SerializationException, which is swallowed
				// so the caller gets default(T), null for reference types.
				result = (T)serializer.ReadObject(memoryStream);
			}
			catch (SerializationException)
			{
			}
			return result;
		}

		public static string Serialize<T>(T obj)
		{
			var mySettings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };
			var serializer = new DataContractJsonSerializer(typeof(T), mySettings);
			var ms = new MemoryStream();
			serializer.WriteObject(ms, obj);
			// Rewinds the stream, otherwise the reader would start at the end and return an empty
			// string.
			ms.Seek(0, SeekOrigin.Begin);
			return new StreamReader(ms).ReadToEnd();
		}
	}
}

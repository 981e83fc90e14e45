/*
 * Wraps DataContractJsonSerializer in two static helpers that turn a data contract, such as the
 * JsonMessage classes, into JSON text and back. Each call builds a fresh serializer with identical
 * settings, so both directions agree on format.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace JsonIpc
{
    class JsonSerializer
    {
        public static T Deserialize<T>(string json)
        {
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            // Dictionaries are written as plain JSON objects keyed by their keys, rather than as
            // arrays of Key/Value pairs.
            settings.UseSimpleDictionaryFormat = true;
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), settings);
            
            // The string is encoded as UTF-16, and the JSON reader detects that encoding from the
            // bytes.
            MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(json));
            T result = default(T);

            try
            {
                // A SerializationException from malformed or mismatched JSON is swallowed, and the
                // caller gets default(T), which is null for these classes; other exceptions still
                // propagate.
                result = (T)serializer.ReadObject(stream);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
            }
            
            return result;
        }       

        public static string Serialize<T>(T obj)
        {
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            settings.UseSimpleDictionaryFormat = true;
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), settings);
            MemoryStream stream = new MemoryStream();
         
            try
            {
                serializer.WriteObject(stream, obj);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
            }

            // WriteObject writes UTF-8 and leaves the position at the end, so the stream is
            // rewound before StreamReader, which reads UTF-8 by default, returns the text. After a
            // swallowed failure, the result is whatever had been written, possibly empty.
            stream.Seek(0, SeekOrigin.Begin);
            return new StreamReader(stream).ReadToEnd();   
        }
    }
}

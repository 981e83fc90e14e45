// Stands in for the Jayrock JSON library (Jayrock.Json, Jayrock.Json.Conversion), which no
// registry serves. Only the members that 004_TfJSONWebserviceClient calls; the work is handed on
// to Newtonsoft.Json: public fields and properties are written and read under their own names.
using System;
using System.IO;

namespace Jayrock.Json
{
    public abstract class JsonWriter : IDisposable
    {
        internal abstract void WriteObject(object value);

        public virtual void Dispose()
        {
        }
    }

    public class JsonTextWriter : JsonWriter
    {
        private readonly TextWriter _writer;

        public bool PrettyPrint { get; set; }

        /// <summary>A null writer collects the text in memory; ToString() returns it.</summary>
        public JsonTextWriter(TextWriter writer)
        {
            _writer = writer ?? new StringWriter();
        }

        internal override void WriteObject(object value)
        {
            _writer.Write(Newtonsoft.Json.JsonConvert.SerializeObject(value,
                PrettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None));
            _writer.Flush();
        }

        public override string ToString()
        {
            return _writer.ToString();
        }
    }

    public class JsonException : Exception
    {
        public JsonException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        public static void Export(object value, JsonWriter writer)
        {
            writer.WriteObject(value);
        }

        /// <summary>Text that is no JSON or does not fit the type throws a JsonException.</summary>
        public static T Import<T>(string text)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(text);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                throw new JsonException(e.Message, e);
            }
        }
    }
}

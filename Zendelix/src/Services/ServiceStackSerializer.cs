using ServiceStack;
using ServiceStack.Text;
using Zendelix.Sequencer;
using System;
using System.Linq;

namespace Zendelix.Services
{
    public class ServiceStackSerializer : ISerializer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceStackSerializer()
        {
            // Sets process-wide ServiceStack settings, affecting every other serialization in the
            // app.
            InitConfig(true);

            // Semitones use a custom JSON form; the reader below expects "value" and an integer
            // "accidental".
            JsConfig<Semitone>.RawSerializeFn = (c) => c.ToJson();
            JsConfig<Semitone>.RawDeserializeFn = SemitoneDeserializer;
            // Player settings are left out when tracks and songs are saved.
            JsConfig<Track>.ExcludePropertyNames = new[] { nameof(Track.PlayerSettings) };
            JsConfig<Song>.ExcludePropertyNames = new[] { nameof(Song.PlayerSettings) };
        }

        internal static void InitConfig(bool toggle)
        {
            JsConfig.TextCase = toggle ? TextCase.CamelCase : TextCase.Default;
            JsConfig.TreatEnumAsInteger = toggle;
            JsConfig.AssumeUtc = true;
            JsConfig.DateHandler = toggle ? DateHandler.ISO8601 : DateHandler.TimestampOffset;
        }

        /// <summary>
        /// Runs func with PascalCase names, enums as names and timestamp dates, so data in that
        /// older format can be read; the scope restores settings on exit.
        /// </summary>
        public static T InBackCompatibility<T>(Func<T> func)
        {
            using (var scope = JsConfig.BeginScope())
            {
                scope.EmitCamelCaseNames = false;
                scope.EmitLowercaseUnderscoreNames = false;
                scope.TreatEnumAsInteger = false;
                scope.DateHandler = DateHandler.TimestampOffset;
                return func();
            }
        }

        /// <summary>
        /// Deserializes a semitone object from its serialized form.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public Semitone SemitoneDeserializer(string c)
        {
            if (string.IsNullOrWhiteSpace(c)) return null;

            var obj = JsonObject.Parse(c);
            // A missing value reads as 0 and a missing accidental as null.
            int val = obj.Get("value", 0);
            AccidentalType? acc = (AccidentalType?)obj.Get<int?>("accidental", null);

            var s = Semitone.ParseValue(val, acc);

            // Values that do not form a semitone become C, so loading keeps going on bad data.
            if (s == null) s = Semitone.C;

            return s;
        }

        /// <summary>
        /// Deserializes an object from a UTF8 encoded string.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize</typeparam>
        /// <param name="value">The serialized string.</param>
        /// <param name="type">The type of the object to deserialize.</param>
        /// <returns>
        /// Deseriazed object.
        /// </returns>
        public T FromString<T>(string value, Type type)
        {
            return (T)JsonSerializer.DeserializeFromString(value, type);
        }

        /// <summary>
        /// Deserializes an object from a UTF8 encoded string.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize</typeparam>
        /// <param name="value">The serialized string.</param>
        /// <returns>
        /// Deseriazed object.
        /// </returns>
        public T FromString<T>(string value)
        {
            return JsonSerializer.DeserializeFromString<T>(value);
        }

        /// <summary>
        /// Serializes an object to a UTF8 encoded string.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>
        /// The serialized string.
        /// </returns>
        public string ToString(object obj)
        {
            return JsonSerializer.SerializeToString(obj);
        }
    }
}

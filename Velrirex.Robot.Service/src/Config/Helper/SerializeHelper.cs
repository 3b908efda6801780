/*
 * Converts objects to and from JSON text with Newtonsoft.Json, applying the same serializer
 * settings in both directions so saved and loaded text stay consistent.
 */
using System.IO;
using Newtonsoft.Json;

namespace Velrirex.Robot.Config.Helper;

public sealed class SerializeHelper
{
    /// <summary>
    ///     反序列化。
    /// </summary>
    public static T Deserialize<T>(string data)
    {
        T res;
        res = default(T);
        // Null or empty input returns default(T) without creating a serializer, which is null for
        // reference types.
        if (!string.IsNullOrEmpty(data))
        {
            var serializer = new JsonSerializer();
            Initialize(serializer);
            using (var sr = new StringReader(data))
            {
                using (var reader = new JsonTextReader(sr))
                {
                    res = serializer.Deserialize<T>(reader);
                }
            }
        }

        return res;
    }


    /// <summary>
    ///     序列化。
    /// </summary>
    public static string Serialize(object serializeObject, bool isIndented = false)
    {
        var serializer = new JsonSerializer();
        Initialize(serializer);


        using (var sw = new StringWriter())
        {
            using (var writer = new JsonTextWriter(sw))
            {
                writer.Formatting = isIndented ? Formatting.Indented : Formatting.None;
                writer.QuoteChar = '\"';
                serializer.Serialize(writer, serializeObject);
                return sw.ToString();
            }
        }
    }

    private static void Initialize(JsonSerializer jsonSerializer)
    {
        if (jsonSerializer == null) return;
        // Null properties are left out of the output, and JSON members with no matching property
        // are skipped instead of causing an error.
        jsonSerializer.NullValueHandling = NullValueHandling.Ignore;
        // Replace makes deserialization build new objects and collections rather than adding to
        // ones the constructor already created.
        jsonSerializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
        jsonSerializer.MissingMemberHandling = MissingMemberHandling.Ignore;
        jsonSerializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
    }
}

/*
 * Json.NET converter that writes a ScrambledInt as an object with one "b64" property holding its
 * Serialize() string, and reads that shape back through TryDeserialize, returning null for a JSON
 * null, a differently named property, or a string that fails to deserialize.
 */
using System;
using Newtonsoft.Json;

public class ScrambledIntConverter : JsonConverter
{
    #region JsonStuff
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ScrambledInt);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is ScrambledInt)
        {
            ScrambledInt scrambledValue = value as ScrambledInt;
            writer.WriteStartObject();
            writer.WritePropertyName("b64");
            writer.WriteValue(scrambledValue.Serialize());
            writer.WriteEndObject();
        }
        else
        {
            throw new Exception("This converter only supports objects of type ScrambledInt!");
        }
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        ScrambledInt result = null;
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        // Moves from StartObject to the property name; any other name makes the next two reads
        // skip its value and the closing EndObject before null is returned.
        reader.Read();
        if (string.Compare(reader.Value.ToString(), "b64", StringComparison.Ordinal) != 0)
        {
            reader.Read();
            reader.Read();
            return null;
        }

        reader.Read();
        if (reader.TokenType == JsonToken.String && reader.Value != null)
        {
            // An exception here is swallowed and leaves result as it stood at that point;
            // TryDeserialize returning false sets it to null.
            try
            {
                 result = new ScrambledInt(0);
                 if (!result.TryDeserialize(reader.Value.ToString()))
                     result = null;
            }
            catch (Exception)
            {
            }
        }
        else
        {
            throw new Exception("Unexpected value parsing ScrambledInt. Expected String.");
        }

        // The reader must end on this object's EndObject so Json.NET resumes after it.
        reader.Read();
        if(reader.TokenType != JsonToken.EndObject)
        {
            throw new Exception("Unexpected token parsing ScrambledInt. Expected EndObject");
        }

        return result;
    }
    #endregion
}

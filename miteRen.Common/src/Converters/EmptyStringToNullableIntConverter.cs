/*
 * JSON converter for int? that reads a number, a numeric string or null. A blank string reads as
 * null, and any other string or token throws JsonException. Writing emits a number, or JSON null
 * when the value has none.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Common.Converters
{
    public class EmptyStringToNullableIntConverter : JsonConverter<int?>
    {
        public override int? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Number:
                    // GetInt32 throws when the number has a fraction or is outside the int range,
                    // e.g. 1.5.
                    return reader.GetInt32();

                case JsonTokenType.String:
                    var value = reader.GetString();

                    // Both "" and "   " become null instead of failing the parse.
                    if (string.IsNullOrWhiteSpace(value))
                        return null;

                    // "42" gives 42, while "4.2" fails here and falls through to the exception.
                    if (int.TryParse(value, out var result))
                        return result;

                    throw new JsonException($"Invalid int value: {value}");

                case JsonTokenType.Null:
                    return null;

                default:
                    throw new JsonException($"Unexpected token parsing int?: {reader.TokenType}");
            }
        }

        public override void Write(Utf8JsonWriter writer, int? value, JsonSerializerOptions options)
        {
            if (value.HasValue)
            {
                writer.WriteNumberValue(value.Value);
                return;
            }

            writer.WriteNullValue();
        }
    }
}

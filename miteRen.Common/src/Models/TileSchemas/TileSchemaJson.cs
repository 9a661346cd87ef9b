/*
 * Converts tile schemas to and from JSON using web defaults, which mean camelCase names and
 * case-insensitive reading. Deserialize never returns null: blank input, or JSON that yields null,
 * produces an empty schema. TileGroupKindJsonConverter writes TileGroupKind as "manual" or
 * "itemGroup" and throws JsonException on any other value in either direction.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Common.Models.TileSchemas
{
    public static class TileSchemaJson
    {
        private static readonly JsonSerializerOptions SerializerOptions = new(JsonSerializerDefaults.Web);

        public static string Serialize(TileSchemaDefinition definition)
        {
            ArgumentNullException.ThrowIfNull(definition);
            return JsonSerializer.Serialize(definition, SerializerOptions);
        }

        public static TileSchemaDefinition Deserialize(string json)
        {
            // Null, empty or whitespace text gives a default schema instead of a parse error.
            if (string.IsNullOrWhiteSpace(json))
                return new TileSchemaDefinition();

            // The JSON literal null deserializes to null, and this fallback turns it into an empty
            // schema.
            return JsonSerializer.Deserialize<TileSchemaDefinition>(json, SerializerOptions) ?? new TileSchemaDefinition();
        }
    }

    public sealed class TileGroupKindJsonConverter : JsonConverter<TileGroupKind>
    {
        public override TileGroupKind Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null token gives a null string here, so it falls to the throwing arm. String
            // matching is case-sensitive, so "Manual" is rejected.
            var value = reader.GetString();
            return value switch
            {
                "manual" => TileGroupKind.Manual,
                "itemGroup" => TileGroupKind.ItemGroup,
                _ => throw new JsonException($"Unknown tile group kind '{value}'.")
            };
        }

        public override void Write(Utf8JsonWriter writer, TileGroupKind value, JsonSerializerOptions options)
        {
            // The default arm catches numeric enum values that have no named member.
            var text = value switch
            {
                TileGroupKind.Manual => "manual",
                TileGroupKind.ItemGroup => "itemGroup",
                _ => throw new JsonException($"Unknown tile group kind '{value}'.")
            };
            writer.WriteStringValue(text);
        }
    }
}

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// Enforces a length range on a FURS string field in both directions; a null token fails the
/// check on reading.
/// </summary>
internal abstract class MinMaxLengthCheckConverter(int min, int max, string field) : JsonConverter<string>
{
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string str = JsonSerializer.Deserialize<string>(ref reader, options);
        if (str?.Length >= min && str?.Length <= max)
        {
            return str;
        }
        else
            throw new Exception($"{field} mora imeti od {min} do {max} znakov");
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        if (value.Length >= min && value.Length <= max)
        {
            JsonSerializer.Serialize(writer, value);
        }
        else
            throw new Exception($"{field} mora imeti od {min} do {max} znakov");
    }
}

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// Enforces 32 to 32 characters in both directions.
/// </summary>
internal class ProtectedIdMinMaxLengthCheckConverter : JsonConverter<string>
{
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string str = JsonSerializer.Deserialize<string>(ref reader, options);
        if (str?.Length >= 32 && str?.Length <= 32)
        {
            return str;
        }
        else
            throw new Exception("ProtectedID mora imeti od 32 do 32 znakov");
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        if (value.Length >= 32 && value.Length <= 32)
        {
            JsonSerializer.Serialize(writer, value);
        }
        else
            throw new Exception("ProtectedID mora imeti od 32 do 32 znakov");
    }

    public static readonly ProtectedIdMinMaxLengthCheckConverter Singleton = new();
}

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// Enforces 1 to 20 characters in both directions.
/// </summary>
internal class ElectronicDeviceIdMinMaxLengthCheckConverter : JsonConverter<string>
{
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string str = JsonSerializer.Deserialize<string>(ref reader, options);
        if (str?.Length >= 1 && str?.Length <= 20)
        {
            return str;
        }
        else
            throw new Exception("ElectronicDeviceID mora imeti od 1 do 20 znakov");
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        if (value.Length >= 1 && value.Length <= 20)
        {
            JsonSerializer.Serialize(writer, value);
        }
        else
            throw new Exception("ElectronicDeviceID mora imeti od 1 do 20 znakov");
    }

    public static readonly ElectronicDeviceIdMinMaxLengthCheckConverter Singleton = new();
}

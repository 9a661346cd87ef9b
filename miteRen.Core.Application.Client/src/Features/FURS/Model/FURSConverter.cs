/*
 * Supplies shared System.Text.Json options and custom converters for FURS payloads. Settings
 * registers the enum, decimal and DateTime converters for the whole object graph, so every decimal
 * and DateTime serialized with it gets the fixed formats below. The string length-check converters
 * are not in that list; they act only where a property names them in a JsonConverter attribute.
 * Each converter exposes a static Singleton so one instance is reused. The checking converters
 * throw a plain Exception when a value is out of range or unknown, which aborts the whole
 * serialize or deserialize call.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public static class FURSConverter
{
    /// <summary>
    /// IgnoreCycles writes a repeated reference in a cycle as null instead of failing the
    /// serialization.
    /// </summary>
    public static readonly JsonSerializerOptions Settings = new()
    {
        ReferenceHandler = ReferenceHandler.IgnoreCycles,
        Converters =
            {
                NumberingStructureConverter.Singleton,
                DecimalFormatConverter.Singleton,
                DateTimeFormatConverter.Singleton
            },
    };
}

internal class DateTimeFormatConverter : JsonConverter<DateTime>
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(DateTime) || objectType == typeof(DateTime);
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {

        // The output has whole seconds with no fraction and no offset or zone. The ':' in the
        // pattern is the culture's time separator, so the result follows the sl-SI setting. The
        // value is passed to the serializer as a string, so it is written as a JSON string, not as
        // a date token.
        JsonSerializer.Serialize(writer, value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.GetCultureInfo("sl-SI")), options);

    }

    public static readonly DateTimeFormatConverter Singleton = new();

    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var str = reader.GetString();

        // No options are passed, so this converter is not re-entered and the value is parsed by
        // the built-in ISO 8601 date reader.
        return JsonSerializer.Deserialize<DateTime>(ref reader);
    }
}

internal class DecimalFormatConverter : JsonConverter<decimal>
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(decimal) || objectType == typeof(decimal);
    }

    public override void Write(Utf8JsonWriter writer, decimal value, JsonSerializerOptions options)
    {
        // Written raw, so it is a JSON number token with exactly two decimals in invariant
        // culture: 1 becomes 1.00 and 3.456 becomes 3.46.
        writer.WriteRawValue(FormattableString.Invariant($"{value:0.00}"));
    }

    public static readonly DecimalFormatConverter Singleton = new();

    /// <summary>
    /// A JSON null reads as 0 instead of throwing; any other token uses the default decimal reader.
    /// </summary>
    public override decimal Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => reader.TokenType == JsonTokenType.Null ? 0.0M : JsonSerializer.Deserialize<decimal>(ref reader);
}

internal class SpecialNotesMinMaxLengthCheckConverter : JsonConverter<string>
{
    /// <summary>
    /// The string must have 1 to 1000 characters when read; an empty string or a longer one throws.
    /// </summary>
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string result = JsonSerializer.Deserialize<string>(ref reader, options) ?? "S";

        if ((result.Length >= 1) && (result.Length <= 1000))
        {
            return result;
        }
        else
            throw new Exception("BusinessPremise.SpecialNotes mora imeti od 1 do 1000 znakov");
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        // The same 1 to 1000 character range applies on write, so an empty string cannot be
        // serialized through this converter.
        if ((value.Length >= 1) && (value.Length <= 1000))
        {
            JsonSerializer.Serialize(writer, value, options);
        }
        else
            throw new Exception("BusinessPremise.SpecialNotes mora imeti od 1 do 1000 znakov");
    }

    public static readonly SpecialNotesMinMaxLengthCheckConverter Singleton = new();
}

internal class CustomerVatNumberMinMaxLengthCheckConverter : JsonConverter<string>
{
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string str = JsonSerializer.Deserialize<string>(ref reader, options);
        // With ?. a null string compares as false on both bounds, so a null value throws just like
        // an empty string or one of 21 or more characters.
        if (str?.Length >= 1 && str?.Length <= 20)
        {
            return str;
        }
        else
            throw new Exception("CustomerVatNumber mora imeti od 1 do 20 znakov");
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        // Unlike the SpecialNotes converter, the accepted value is serialized without the caller's
        // options.
        if (value.Length >= 1 && value.Length <= 20)
        {
            JsonSerializer.Serialize(writer, value);
        }
        else
            throw new Exception("CustomerVatNumber mora imeti od 1 do 20 znakov");
    }

    public static readonly CustomerVatNumberMinMaxLengthCheckConverter Singleton = new();
}

internal class InvoiceNumberMinMaxLengthCheckConverter : JsonConverter<string>
{
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string str = JsonSerializer.Deserialize<string>(ref reader, options);
        // The same 1 to 20 character rule as the VAT number converter, with its own message.
        if (str?.Length >= 1 && str?.Length <= 20)
        {
            return str;
        }
        else
            throw new Exception("InvoiceNumber mora imeti od 1 do 20 znakov");
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        if (value.Length >= 1 && value.Length <= 20)
        {
            JsonSerializer.Serialize(writer, value);
        }
        else
            throw new Exception("InvoiceNumber mora imeti od 1 do 20 znakov");
    }

    public static readonly InvoiceNumberMinMaxLengthCheckConverter Singleton = new();
}

internal class NumberingStructureConverter : JsonConverter<NumberingStructure>
{
    /// <summary>
    /// Only the exact strings "B" and "C" map to enum members; any other text, including a
    /// different case, throws.
    /// </summary>
    public override NumberingStructure Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var str = JsonSerializer.Deserialize<string>(ref reader, options);
        switch (str)
        {
            case "B": return NumberingStructure.B;

            case "C": return NumberingStructure.C;
        }
        throw new Exception("Cannot unmarshal type NumberingStructure");
    }

    public override void Write(Utf8JsonWriter writer, NumberingStructure value, JsonSerializerOptions options)
    {
        // The write side mirrors Read, so any enum value other than B or C throws instead of being
        // written as a number.
        switch (value)
        {
            case NumberingStructure.B:
                JsonSerializer.Serialize(writer, "B", options);
                return;

            case NumberingStructure.C:
                JsonSerializer.Serialize(writer, "C", options);
                return;
        }
        throw new Exception("Cannot marshal type NumberingStructure");
    }

    public static readonly NumberingStructureConverter Singleton = new();
}

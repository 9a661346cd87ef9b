/*
 * Describes a printer type and its named commands, each written as text and turned into bytes when
 * first asked for. GetDictionary indexes a command list by Id.
 */
using miteRen.Device.Common.Extensions;
using System.Text.Json.Serialization;

namespace miteRen.Device.Common.Model;

public class PosPrinterType
{
    public PrinterType Type { get; set; }
    public string Id { get; set; } = string.Empty;
    public string ParentId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public PosPrinterTypeCommandList Commands { get; set; } = [];
    public bool SupportsLineFeed { get; set; } = true;
}

public class PosPrinterTypeCommand
{
    public string Id { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    [JsonIgnore]
    private byte[] ByteValue { get; set; }

    /// <summary>
    /// Parses Value once and keeps the result, so changes to Value made after the first call do not
    /// change what is returned.
    /// </summary>
    public byte[] GetValue()
    {
        if (ByteValue == null)
            ByteValue = ParseValue(Value);

        return ByteValue;
    }

    /// <summary>
    /// '#' takes precedence over ';'. "27#64" is split on '#' and each part goes to
    /// DECStringToByteArray, while "1B;40" is split on ';' and each part goes to
    /// HEXStringToByteArray. Empty parts, such as the tail of "1B;40;", are skipped. A value with
    /// neither separator gives an empty array.
    /// </summary>
    private byte[] ParseValue(string value)
    {
        var result = new List<byte>();

        if (value.Contains('#'))
        {
            var ret = value.Split("#");

            foreach (string s in ret)
                if (!string.IsNullOrEmpty(s))
                    result.AddRange(s.DECStringToByteArray());
        }
        else if (value.Contains(';'))
        {
            var ret = value.Split(";");

            foreach (string s in ret)
                if (!string.IsNullOrEmpty(s))
                    result.AddRange(s.HEXStringToByteArray());
        }

        return result.ToArray();
    }
}

public class PosPrinterTypeCommandList : List<PosPrinterTypeCommand>
{
    public Dictionary<string, PosPrinterTypeCommand> GetDictionary()
    {
        var retVal = new Dictionary<string, PosPrinterTypeCommand>();
        foreach (var item in this)
        {
            // Dictionary.Add throws on a repeated Id, so a list holding two commands with the same
            // Id makes this call fail.
            retVal.Add(item.Id, item);
        }

        return retVal;
    }
}

/*
 * Simple holder that pairs a text label with a boolean value.
 */
namespace miteRen.Device.Common.Utilities;

public class ColType
{
    public string Text { get; set; } = string.Empty;
    public bool Value { get; set; }
}

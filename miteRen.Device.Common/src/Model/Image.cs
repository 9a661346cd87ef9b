/*
 * Carries a named image as a raw byte array, with an optional width and height and an Align value.
 */
using miteRen.Device.Common.Emitters;

namespace miteRen.Device.Common.Model;

public class Image
{
    public string Name { get; set; } = string.Empty;
    public Image()
    {
    }

    public Image(string name, byte[] data, int width, int height)
    {
        Name = name;
        Data = data;
        Width = width;
        Height = height;
    }

    public byte[] Data { get; set; }
    public int? Width { get; set; }
    public int? Height { get; set; }
    public Align Align { get; set; }

    /// <summary>
    /// False when Data was never set, as after the parameterless constructor, and when it is an
    /// empty array.
    /// </summary>
    public bool HasData()
    {
        return Data != null && Data.Length > 0;
    }
}

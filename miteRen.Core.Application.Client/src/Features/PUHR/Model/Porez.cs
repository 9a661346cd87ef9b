/*
 * One tax entry made of three string elements; values are kept as text, so any number formatting
 * must happen before they are set.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
public class Porez
{
    [XmlElement("Stopa")]
    public string Stopa { get; set; } = string.Empty;
    [XmlElement("Osnovica")]
    public string Osnovica { get; set; } = string.Empty;
    [XmlElement("Iznos")]
    public string Iznos { get; set; } = string.Empty;
}

/*
 * Each list item is written as its own repeated Naknada element, with no extra wrapper element.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
public class Naknade
{
    [XmlElement("Naknada")]
    public List<Naknada> Naknada { get; set; } = new List<Naknada>();
}

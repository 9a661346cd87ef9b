/*
 * One fee entry in the XML: a name element with a preset default text and an amount held as a
 * string.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
public class Naknada
{
    [XmlElement("NazivN")]
    public string NazivN { get; set; } = "Povratna naknada";
    [XmlElement("IznosN")]
    public string IznosN { get; set; } = string.Empty;
}

/*
 * Maps the invoice-number block of the XML request: one integer element and two string elements,
 * each named after its property.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
public class BrRac
{
    [XmlElement("BrOznRac")]
    public int BrOznRac { get; set; }
    [XmlElement("OznPosPr")]
    public string OznPosPr { get; set; } = string.Empty;
    [XmlElement("OznNapUr")]
    public string OznNapUr { get; set; } = string.Empty;
}

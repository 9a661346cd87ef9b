/*
 * Root request element in the f73 namespace that reuses the shared header and invoice shapes; it
 * has its own root name and default Id, and carries no schemaLocation attribute.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
[XmlRoot("PromijeniNacPlacZahtjev", Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
public class PromijeniNacPlacZahtjev : PUHRRequest
{
    [XmlAttribute("Id")]
    public override string Id { get; set; } = "promijeniNacPlac";
    [XmlElement("Zaglavlje")]
    public override Zaglavlje Zaglavlje { get; set; } = new Zaglavlje();
    [XmlElement("Racun")]
    public override Racun Racun { get; set; } = new Racun();
}

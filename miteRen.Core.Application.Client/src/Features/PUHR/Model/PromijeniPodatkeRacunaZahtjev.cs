/*
 * XML-serializable request root that fills the PUHRRequest members with an Id attribute defaulting
 * to "racunPromId" and with fresh Zaglavlje and Racun elements.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;

[XmlRoot("PromijeniPodatkeRacunaZahtjev", Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
public class PromijeniPodatkeRacunaZahtjev : PUHRRequest
{
    [XmlAttribute("Id")]
    public override string Id { get; set; } = "racunPromId";

    [XmlElement("Zaglavlje")]
    public override Zaglavlje Zaglavlje { get; set; } = new Zaglavlje();

    [XmlElement("Racun")]
    public override Racun Racun { get; set; } = new Racun();

}

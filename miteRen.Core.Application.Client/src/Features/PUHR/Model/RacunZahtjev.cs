/*
 * Root invoice request element in the f73 namespace. A new instance gets Id "racunId", a fresh
 * header and invoice, and an xsi:schemaLocation attribute that maps the namespace to a relative
 * schema path, so the serialized document names its schema.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
[XmlRoot("RacunZahtjev", Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
public class RacunZahtjev : PUHRRequest
{
    [XmlAttribute("Id")]
    public override string Id { get; set; } = "racunId";
    [XmlElement("Zaglavlje")]
    public override Zaglavlje Zaglavlje { get; set; } = new Zaglavlje();
    [XmlElement("Racun")]
    public override Racun Racun { get; set; } = new Racun();
    [XmlAttribute("schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
    public string SchemaLocation { get; set; } = "http://www.apis-it.hr/fin/2012/types/f73 ../schema/FiskalizacijaSchema.xsd";
}

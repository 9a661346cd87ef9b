/*
 * Abstract base for the XML request roots: an Id attribute, a header and an invoice, each of which
 * a concrete request overrides with its own default.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
public abstract class PUHRRequest
{
    [XmlAttribute("Id")]
    public abstract string Id { get; set; }
    [XmlElement("Zaglavlje")]
    public abstract Zaglavlje Zaglavlje { get; set; }
    [XmlElement("Racun")]
    public abstract Racun Racun { get; set; }
}

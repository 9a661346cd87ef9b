/*
 * Each array item is written as a repeated Porez element, and the default empty array writes none.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
public class Pdv
{
    [XmlElement("Porez")]
    public Porez[] Porez { get; set; } = Array.Empty<Porez>();
}

/*
 * Message header whose defaults are set per instance: a new GUID string, and the UTC time at
 * construction written as day.month.year, a literal T, then 24-hour time.
 */
using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
public class Zaglavlje
{
    [XmlElement("IdPoruke")]
    public string IdPoruke { get; set; } = Guid.NewGuid().ToString();
    [XmlElement("DatumVrijeme")]
    public string DatumVrijeme { get; set; } = DateTime.UtcNow.ToString("dd.MM.yyyyTHH:mm:ss");
}

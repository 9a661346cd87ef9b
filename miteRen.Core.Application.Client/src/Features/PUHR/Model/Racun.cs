using System.Xml.Serialization;

namespace miteRen.Core.Application.Client.Features.PUHR.Model;
/// <summary>
/// Null strings and the null Naknade are left out by XmlSerializer, so those elements appear only
/// when set. Elements are written in declaration order, which follows the schema's sequence.
/// </summary>
public class Racun
{
    [XmlElement("Oib")]
    public string Oib { get; set; } = string.Empty;
    [XmlElement("USustPdv")]
    public bool USustPdv { get; set; } = true;
    [XmlElement("DatVrijeme")]
    public string DatVrijeme { get; set; } = string.Empty;
    [XmlElement("OznSlijed")]
    public string OznSlijed { get; set; } = string.Empty;
    [XmlElement("BrRac")]
    public BrRac BrRac { get; set; } = new BrRac();
    [XmlElement("Pdv")]
    public Pdv Pdv { get; set; } = new Pdv();
    /// <summary>
    /// Null by default so no Naknade element is written unless fees are added.
    /// </summary>
    [XmlElement("Naknade")]
    public Naknade Naknade { get; set; } = null;
    [XmlElement("IznosUkupno")]
    public string IznosUkupno { get; set; } = string.Empty;
    [XmlElement("NacinPlac")]
    public string NacinPlac { get; set; } = string.Empty;
    [XmlElement("OibOper")]
    public string OibOper { get; set; }
    [XmlElement("ZastKod")]
    public string ZastKod { get; set; }
    [XmlElement("NakDost")]
    public bool NakDost { get; set; } = false;
    [XmlElement("ParagonBrRac")]
    public string ParagonBrRac { get; set; }
    [XmlElement("OibPrimateljaRacuna")]
    public string OibPrimateljaRacuna { get; set; }
    [XmlElement("PromijenjeniNacinPlac")]
    public string PromijenjeniNacinPlac { get; set; }
    [XmlElement("PromijenjeniOibPrimateljaRacuna")]
    public string PromijenjeniOibPrimateljaRacuna { get; set; }
}

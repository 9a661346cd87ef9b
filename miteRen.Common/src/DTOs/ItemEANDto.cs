/*
 * Maps an EAN code to an item code, with an optional quantity, an optional value and a serial
 * number. The strings default to empty.
 */
using System.Xml.Serialization;
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs;

public class ItemEANDto
{
    public string ItemCode { get; set; } = string.Empty;

    public string EAN { get; set; } = string.Empty;
    
    public decimal? Quantity { get; set; }
    
    public decimal? Value { get; set; }
    
    public string SerialNumber { get; set; } = string.Empty;

}

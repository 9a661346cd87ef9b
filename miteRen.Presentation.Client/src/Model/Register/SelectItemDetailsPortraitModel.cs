/*
 * Holds an optional serial number, price and batch number for a selected item.
 */
namespace miteRen.Presentation.Client.Model.Register;

public class SelectItemDetailsPortraitModel
{
    public string? SerialNumber { get; set; }

    public decimal? Price { get; set; }

    public string? BatchNumber { get; set; }
}

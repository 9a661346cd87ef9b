namespace miteRen.Common.DTOs;

/// <summary>
/// DTO class for FURS number status of current outlet
/// </summary>
public class FURSNumberStatusDto
{
    public int? LastInvoiceNumber { get; set; }

    public int? LastInvoiceYear { get; set; }

    public DateTime? LastInvoiceDate { get; set; }

    /// <summary>
    /// Number from which invoice numbering starts in FURSNumberStartYear.
    /// </summary>
    public int FURSNumberStart { get; set; }

    public int FURSNumberStartYear { get; set; }
}

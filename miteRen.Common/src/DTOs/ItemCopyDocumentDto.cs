using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs;

/// <summary>
/// DTO of copy document while copying items from other document
/// </summary>
public class ItemCopyDocumentDto
{
    /// <summary>
    /// Document type copy source
    /// </summary>
    public ItemCopyDocumentType DocumentType { get; set; }
        
    /// <summary>
    /// Document year copy source
    /// </summary>
    public int? DocumentYear { get; set; }
        
    /// <summary>
    /// Document date copy source
    /// </summary>
    public DateTime? DocumentDate { get; set; }
        
    /// <summary>
    /// Document number copy source
    /// </summary>
    public string DocumentNumber { get; set; } = string.Empty;
        
    /// <summary>
    /// Document name copy source
    /// </summary>
    public string DocumentCustomerName { get; set; } = string.Empty;
        
    /// <summary>
    /// Document address copy source
    /// </summary>
    public string DocumentCustomerAddress { get; set; } = string.Empty;
        
    /// <summary>
    /// Document vat number copy source
    /// </summary>
    public string DocumentCustomerVAT { get; set; } = string.Empty;
        
    /// <summary>
    /// Document customer ID
    /// </summary>
    public string DocumentCustomerId { get; set; } = string.Empty;
        
    /// <summary>
    /// Document value
    /// </summary>
    public decimal DocumentValue { get; set; } = 0.0M;
}

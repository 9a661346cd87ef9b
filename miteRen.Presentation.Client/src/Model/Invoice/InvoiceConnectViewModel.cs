/*
 * Holds three plain data shapes: a view model whose strings start empty, whose save location
 * starts at zero and whose issue date and time stay null until set; a location paired with an
 * integer value; and a year paired with a number.
 */
namespace miteRen.Presentation.Client.Model.Invoice;

public class InvoiceConnectViewModel
{
    public bool IsReadOnly { get; set; } = false;
    public string BusinessPremiseId { get; set; } = string.Empty;
	public string ElectronicDeviceId { get; set; } = string.Empty;
    public string InvoiceNumber { get; set; } = string.Empty;
    public int SaveLocation { get; set; } = 0;

    public DateTime? IssueDate { get; set; }

    public DateTime? IssueTime { get; set; }
}

public class InvoiceConnectModel
{    
    public string Location { get; set; } = string.Empty;
    public int Value { get; set; } = 0;
}

public class InvoiceNumberAndYear
{
    public int Year { get; set; }
    public int Number { get; set; }

}

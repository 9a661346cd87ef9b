/*
 * Carries the search criteria for one document: year, business premise, device and invoice number,
 * plus two flags that start false.
 */
namespace miteRen.Core.Application.Client.Common;

public class SelectedDocumentSearchParam
{
	public int Year { get; set; }
	public string BusinessPremiseId { get; set; } = string.Empty;
	public string ElectronicDeviceId { get; set; } = string.Empty;
	public int InvoiceNumber { get; set; }
	public bool Unfiscalized { get; set; } = false;
	public bool Unsynchronized { get; set; } = false;

	/// <summary>
	/// Has the same effect as assigning the Unsynchronized property directly.
	/// </summary>
	public void SetUnsynchronized(bool unsynchronized) => Unsynchronized = unsynchronized;
}

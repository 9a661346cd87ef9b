namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// SpecialNotes must have 1 to 1000 characters.
/// </summary>
internal class InvoiceSpecialNotesMinMaxLengthCheckConverter() : MinMaxLengthCheckConverter(1, 1000, "SpecialNotes");

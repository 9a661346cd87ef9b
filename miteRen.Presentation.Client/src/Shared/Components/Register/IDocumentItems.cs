namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// A document's item grid (DocumentItems&lt;T, TItem, H&gt;), whatever its document type.
/// </summary>
public interface IDocumentItems
{
}

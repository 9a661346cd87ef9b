using miteRen.Common.Models;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel
{
    /// <summary>
    /// Stores the edited payments of the issued invoice in Document, with the change reason when
    /// one was given. Returns the invoice when it was stored, otherwise null.
    /// </summary>
    public async Task<RegisterInvoice?> ApplyPaymentChanges(IssuedInvoiceChangeModel? change = null)
    {
        return await SaveInvoice(Document, change) ? Document : null;
    }
}

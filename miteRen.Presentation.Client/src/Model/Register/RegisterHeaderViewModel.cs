/*
 * Base class for register header view models over a DocumentHeadDto-derived document. Subclasses
 * supply the header text, the document storage and the number refresh. The shared menu flags start
 * enabled and the advance flag starts off.
 */
using System.Threading.Tasks;

using miteRen.Common.DTOs.Document;

namespace miteRen.Presentation.Client.Model.Register
{
    public abstract class RegisterHeaderViewModel<T> where T : DocumentHeadDto
    {
        public abstract string HeaderText { get;  }
        public abstract T Document { get; set; }
        public bool IsMenuItemDiscardDocumentEnabled { get; set; } = true;
        public bool IsMenuItemSellVoucherEnabled { get; set; } = true;
        public bool IsMenuItemUseVoucherEnabled { get; set; } = true;
        public bool IsAdvanceDocument { get; set; } = false;

        public void SetDocument(T NewDocument)
        {
            Document = NewDocument;
        }

        public abstract Task RefreshDocumentNumber();
    }
}

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using miteRen.Common;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain;
using miteRen.Core.Domain.Client;
using miteRen.Device.Common;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Register;
using Result = miteRen.Common.Models.Result;
using Microsoft.AspNetCore.Components.Web;
#if WINDOWS
using Windows.UI.Popups;
using WinRT;
#endif

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
        public async Task HandleItemDelete(RegisterInvoiceItem item, Func<Task> onRemovalConfirmed)
        {
            if (item.ConnectedDocumentType == ItemCopyDocumentType.WorkOrder && (ParameterLoader.CommonParameters?.PreventEditingWorkOrders ?? false))
            {
                var Result = await DialogService.ShowYesNoMessageBox(
                        Loc.GetInvoicesWorkOrder(Document.GetFURSNumber(Country)),
                        Loc.GetInvoicesDeleteWorkOrder()
                    );

                if (Result == true)
                {
                    if (onRemovalConfirmed != null)
                        await onRemovalConfirmed();

                    await RemoveWorkOrder(item.ConnectedDocumentNumber, item.ConnectedDocumentYear ?? 0);
                }

                return;
            }
            if (Document.Items.Any(x => x.Id == item.Id) || (CompoundItem is not null && CompoundItem.SubItems.Any(x => x.Id == item.Id)))
            {
                if (onRemovalConfirmed != null)
                    await onRemovalConfirmed();

                if (!RegisterStateViewModel.IsTechnicalCorrection)
                {
                    var Result = await Mediator.Send(new RemoveInvoiceItemCommand() { InvoiceItemDto = item });

                    if (Result is null || !Result.Succeeded || !Result.Data)
                        throw new UserFriendlyException(Result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateInvoiceItem());
                }

                UpdateDocumentItems(items =>
                {
                    items.RemoveAll(di => di.Id == item.Id);
                });

                await OnInvoiceItemsChangedDelayed();

                if (RegisterStateViewModel.IsCompoundEdit && CompoundItem is not null)
                    CompoundItem.SubItems.RemoveAll(si => si.Id == item.Id);

                HeaderViewModel.IsAdvanceDocument = IsAdvanceInvoice;

                await InvoiceRecalculationService.RequestRecalculation(async cancellationToken => { });

                OnDocumentItemChanged?.Invoke(item, this);
                IssueInvoiceButton?.RefreshButtonText();
            }

            OnDocumentItemChanged?.Invoke(item, this);
            IssueInvoiceButton?.RefreshButtonText();

            RegisterNavigationContainer?.RegisterNavigationReadyToEditState?.ShouldRerender = true;

            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);

            if (Document.Items.Count == 0)
            {
                string DocName = !string.IsNullOrEmpty(Document.DraftName) ? Document.DraftName : Document.GetFURSNumber(ParameterLoader.CommonParameters?.Country ?? Country.Slovenia);

                if (await PosDialogService.GetDiscardCurrentDocumentPromptDialog(DocumentType.Invoice, DocName))
                {
                    if (await DiscardDraftDocument(Document.Id, true, true))
                    {
                        await InitializeNewDocument(afterDelete: true);
                    }
                    else
                    {
                        await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetInvoicesInvoiceDiscardError(), "OK");
                    }
                }
            }

            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }
    }
}

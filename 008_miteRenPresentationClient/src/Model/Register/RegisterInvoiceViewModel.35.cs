using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using miteRen.Common;
using miteRen.Common.DTOs.ArticleSearch;
using miteRen.Common.DTOs.ChangeOverview;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.InvoiceTypes;
using miteRen.Common.DTOs.PaymentMethodDefinition;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.Models.MarketingPrice.Request;
using miteRen.Common.Models.Model;
using miteRen.Common.Models.Model.WorkOrder;
using miteRen.Common.Models.Parameters;
using miteRen.Common.Models.PriceModel;
using miteRen.Common.UI.Controls.Barcode;
using miteRen.Common.UI.Data;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Services.Notification;
using miteRen.Common.UI.Services.Payment;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Document.Commands.DraftDocument;
using miteRen.Core.Application.Client.Features.Document.Queries.DraftDocument;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Itemsregister.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Commands.ApplyCompoundItemChanges;
using miteRen.Core.Application.Client.Features.Invoice.Commands.SetItemQuantity;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Queries.Coupon;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.ManualReceipt.Queries;
using miteRen.Core.Application.Client.Features.MarketingPrice.Queries;
using miteRen.Core.Application.Client.Features.NavigationBarButton.Queries;
using miteRen.Core.Application.Client.Features.POS.Queries;
using miteRen.Core.Application.Client.Features.Possystem.Queries;
using miteRen.Core.Application.Client.Features.ProofOfIdentity.Queries;
using miteRen.Core.Application.Client.Features.Terminal.Queries;
using miteRen.Core.Application.Client.Features.Unified.Shared.Queries;
using miteRen.Core.Application.Client.Features.WorkOrders.Queries;
using miteRen.Core.Application.Client.Interfaces.Accounting;
using miteRen.Core.Application.Client.Interfaces.BalanceCalculation;
using miteRen.Core.Application.Client.Interfaces.Document;
using miteRen.Core.Application.Client.Interfaces.Loader;
using miteRen.Core.Application.Client.Interfaces.ParameterLoader;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain;
using miteRen.Core.Domain.Client;
using miteRen.Core.Domain.Hierarchy.Hal.Definition;
using miteRen.Device.Common;
using miteRen.Device.Common.ClickAndCollect;
using miteRen.Device.Common.PosCash;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Features.PaymentTypes.Services;
using miteRen.Presentation.Client.Maui.Handlers;
using miteRen.Presentation.Client.Platforms.Common.Services;
using miteRen.Presentation.Client.Services.ArticleSearch;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Payment;
using miteRen.Presentation.Client.Services.Receipt;
using miteRen.Presentation.Client.Services.Terminal;
using miteRen.Presentation.Client.Services.UserManagement;
using miteRen.Presentation.Client.Shared.Components.Common.Register;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.CancelPaymentNumber;
using miteRen.Presentation.Client.Shared.Components.Register.ChangeOverview;
using miteRen.Presentation.Client.Shared.Components.Register.ChangeTotalAmount;
using miteRen.Presentation.Client.Shared.Components.Register.CouponSearch;
using miteRen.Presentation.Client.Shared.Components.Register.EInvoiceMarker;
using miteRen.Presentation.Client.Shared.Components.Register.LSPayment;
using miteRen.Presentation.Client.Shared.Components.Register.ManualAddArticle;
using miteRen.Presentation.Client.Shared.Components.Register.ManualReceipt;
using miteRen.Presentation.Client.Shared.Components.Register.Marketing;
using miteRen.Presentation.Client.Shared.Components.Register.Models;
using miteRen.Presentation.Client.Shared.Components.Register.ParkedDocuments;
using miteRen.Presentation.Client.Shared.Components.Register.UnifiedScanEntry;
using miteRen.Presentation.Client.Shared.Components.Report.PriceLookup;
using miteRen.Presentation.Client.Shared.Components.Shared.Captcha;
using miteRen.Presentation.Client.Shared.Pages;
using Result = miteRen.Common.Models.Result;
using Event = miteRen.Common.Models.Event;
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

                if (await PosDialogService.GetDiscardCurrentDocumentPromptDialog(DocumentType.InvoiceDocument, DocName))
                {
                    if (await DiscardDraftDocument(Document.Id, true, true))
                    {
                        await InitializeNewDocument(selectWaiter: true, preekom: true);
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

using AutoMapper;
using Dratetia.ePay.Messages;
using DevExpress.XtraReports.UI;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Collections;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Pages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.DataSource.Extensions;
using static Grpc.Core.Metadata;
using Document = miteRen.Common.DTOs.Document;
using Microsoft.Maui.Graphics;
using System.Net.Http.Headers;
using System.Xml.Linq;
using Microsoft.Maui.Layouts;
using miteRen.Device.Common.Services;
using SIX.TimApi;
using miteRen.Common.Models.Lannezo.Response;
using Telerik.Blazor.Components;
using Microsoft.Maui.Controls;
using Microsoft.JSInterop;

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel
        : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
        IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
#if INVOICE_VM_OTHER_MODEL // written against another model (SixLoggDto, RegisterInvoice.SixLoggs, IInvoiceService.SaveSixLoggAsync, TimException.AsJson); the payment flow (.TerminalPayment) takes ProcessFinishedPosPaymentResultAsync(TimException…) (.PosPaymentResult)
        private async Task SaveSIXPaymentsErrorLog(string request, TimException response, Action onPaymentsCancelledCallback)
        {
            // A SIX log is only saved and attached to the document when there is a response.
            if (response != null)
            {
                TerminalService.LastMessage = Loc.GetPosHardwarePosTerminalProcessing();
                SixLoggDto paymentLog = new SixLoggDto()
                {
                    Id = Guid.NewGuid().ToString(),
                    InvoiceId = Document.Id,
                    Request = request,
                    Response = !string.IsNullOrEmpty(response?.AsJson()) ? response?.AsJson() : "{}",
                };

                await InvoiceService.SaveSixLoggAsync(paymentLog);
                Document.SixLoggs.Add(paymentLog);
            }
            else
            {
                var paymentLog = new SixLoggDto()
                {
                    Id = Guid.NewGuid().ToString(),
                    TransactionStatus = "Declined"
                };
            }
            // Every path ends in the cancel callback, whether or not a response was logged.
            onPaymentsCancelledCallback.Invoke();
        }
#endif

#if INVOICE_VM_OTHER_MODEL // written against a flat Lannezo response (AcquirerTransactionData, AcquirerInfo, ResponseCode…) and LannezoPosTerminalLogDto, neither stands in this program; the payment flow (.TerminalPayment) takes ProcessFinishedPosPaymentResultAsync (.PosPaymentResult)
        private async Task SaveLannezoTerminalLog(string request, LannezoResponse response, Action<RegisterInvoicePayment> onPaymentsFinishedCallback, Action onPaymentsCancelledCallback)
        {
            if (response != null)
            {
                LannezoPosTerminalLogDto paymentLog = new LannezoPosTerminalLogDto()
                {
                    Id = Guid.NewGuid().ToString(),
                    InvoiceId = Document.Id,
                    Request = request,
                    Response = !string.IsNullOrEmpty(response?.AsJson()) ? response?.AsJson() : "{}",
                    ResponseAsString = response?.AsStringJson(),
                    TransactionType = response?.TransactionType,
                    TransactionDate = response != null && response.IssuerTrxDateTime.HasValue ? response.IssuerTrxDateTime.Value : DateTime.Now,
                    RequestedAmount = response?.AmountToCharge ?? 0,
                    AuthorizedAmount = response?.AmountCharged ?? 0,
                    CurrencyLabel = response?.Currency,
                    ContactlessDevice = response?.IsContactlessPayment,
                    CardNumber = response?.MaskedPan,
                    ApprovalCode = response?.ApprovalCode,
                    HostLogicalId = response?.TerminalNumber,
                    CardName = response?.SchemeInfo?.Value?.Name ?? response?.AcquirerTransactionData?.SchemeData?.Name,
                    CardFamily = response?.SchemeInfo?.Value?.Family ?? response?.AcquirerTransactionData?.SchemeData?.Family,
                    AcquirerName = response?.AcquirerInfo?.Value?.Name,
                    AcquirerResponseCode = response?.AcquirerInfo?.Value?.ResponseCode,
                    AuthorizationMessage = response?.AcquirerInfo?.Value?.ResponseMessage,
                    ReferenceNumber = response?.ReferenceNumber ?? response?.AcquirerTransactionData?.ReferenceNumber,
                    AcquirerMerchantDereference = response?.AcquirerInfo?.Value?.Reference,
                    AvcMessage = response?.AvcMessage,
                    Status = response?.ResponseCode == 0 ? "Approved" : "Declined"

                };

                string formatedTextToPrint = null;
                // Formatted slip text exists only when a printing service is available; otherwise
                // it stays null.
                if (ContainerPages.Shared.Dialogs.PrintingService != null)
                {
                    formatedTextToPrint = ContainerPages.Shared.Dialogs.PrintingService.ParseFormattedTextFromLannezoResponse(response);
                    paymentLog.FormattedTextToPrint = formatedTextToPrint;
                }

                // A payment, slip and log are only added when ResponseCode is 0; any other code
                // goes through the cancel callback.
                if (response.ResponseCode == 0)
                {
                    // The payment method is picked in this order: a method whose ';'-separated
                    // PosConnectionKeywords contain the card name (case-sensitive), then the
                    // configured default card, then the first CashExchange method.
                    PaymentMethodDto selectedPaymentMethod = CodeTableCacheService.PaymentMethods
                        .FirstOrDefault(f => f.PosConnectionKeywords.Split(';').Contains(paymentLog.CardName?.Trim())) ??
                        CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id == ParameterLoader.CommonParameters?.PosTerminalDefaultCard) ??
                        CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Type == PaymentMethodType.CashExchange);

                    // If no method is found, a placeholder "POS" method is built from the terminal
                    // payment method id or the first cached method.
                    RegisterInvoicePayment payment = new RegisterInvoicePayment
                    {
                        Id = GuidHelper.GetUUID(),
                        InvoiceId = Document.Id,
                        Amount = paymentLog.AuthorizedAmount,
                        PaymentMethodObj = selectedPaymentMethod ?? new PaymentMethodDto
                        {
                            Id = Document.TerminalPaymentMethodId?.ToString() ?? CodeTableCacheService.PaymentMethods?.FirstOrDefault()?.Id,
                            IsCash = false,
                            Name = "POS"
                        },
                        PaymentMethod = selectedPaymentMethod?.Id ?? Document.TerminalPaymentMethodId?.ToString() ?? CodeTableCacheService.PaymentMethods?.FirstOrDefault()?.Id,

                        AutoPayments = 1,

                        TerminalId = paymentLog.HostLogicalId,
                        RefferenceId = paymentLog.ReferenceNumber,
                        TransactionId = paymentLog.ApprovalCode
                    };

                    Document.Payments.Add(payment);

                    SlipDto slipToSave =
                        new SlipDto
                        {
                            Identifier = paymentLog.Id,
                            TerminalID = paymentLog.HostLogicalId,
                            SourceID = "00",
                            SequentialNumber = response.Sequential.ToString("000000"),
                            TransactionType = paymentLog.TransactionType == 1 ? "01" : "02",
                            TransactionFlag = response.ResponseCode == 0 ? "01" : "00",
                            TransactionNumber = response.DocumentTrnNumber.ToString("D6"),
                            BatchNumber = response.SettlementBatchNo.ToString("0000"),
                            TransactionDate = paymentLog.TransactionDate.ToString("yyMMdd", CultureInfo.InvariantCulture),
                            TransactionTime = paymentLog.TransactionDate.ToString("HHmmss", CultureInfo.InvariantCulture),
                            TransactionAmount1 = SlipDto.FormatAmount(paymentLog.RequestedAmount),
                            TransactionAmount2 = SlipDto.FormatAmount(paymentLog.AuthorizedAmount),
                            AmountExponent = "+2",
                            AmountCurrency = SlipDto.MapCurrencyLabelToIsoNumeric(paymentLog.CurrencyLabel),
                            CardDataSource = paymentLog.ContactlessDevice == true ? "013" : "012",
                            CardNumber = paymentLog.CardNumber,
                            ExpirationDate = response?.AcquirerTransactionData?.ExpirationDate?.ToString("MMyy", CultureInfo.InvariantCulture) ?? "",
                            AuthorizationCode = paymentLog.ApprovalCode,
                            TIDNumber = paymentLog.HostLogicalId,
                            MIDNumber = response?.AcquirerTransactionData?.AcquirerMerchantIdentifier ?? string.Empty,
                            CompanyName = paymentLog.CardName,
                            DisplayMessage = !string.IsNullOrWhiteSpace(paymentLog.AuthorizationMessage) ? paymentLog.AuthorizationMessage : response.AcquirerResponseCode,
                            SignatureLinePrintFlag = response.ResultCode,
                            AcquirerName = paymentLog.AcquirerName,
                            NumberOfPaymentSlips = response.NumberOfPaymentSlips.ToString(),
                            FullResponseCode = paymentLog.AcquirerResponseCode,
                            TransactionStatus = paymentLog.Status,
                            PINBlock = response.PINBlock,
                            CardholderName = response?.AcquirerTransactionData?.AccountHolder?.Name,
                            AvailableBalance = response?.AcquirerTransactionData?.AvailableBalance != 0 ?
                                            SlipDto.FormatAmount(response?.AcquirerTransactionData?.AvailableBalance ?? 0, 12) : string.Empty,
                            RRN = paymentLog.ReferenceNumber,
                            PINFlag = response.PinEntered ? "1" : "0",
                            FormattedTextToPrint = formatedTextToPrint,
                            DCCAmount = response?.AcquirerTransactionData?.ContactlessCVMLimit != null && response?.AcquirerTransactionData?.ContactlessCVMLimit != 0 ?
                                        SlipDto.FormatAmount(response?.AcquirerTransactionData?.ContactlessCVMLimit ?? 0, 12) : "000000000000",
                            LocalErrorId = null,
                            LocalPrint = false
                        };

                    // Both slips are stored as a JSON array holding this single slip.
                    Document.TerminalSlip = $"[{JsonSerializer.Serialize(slipToSave)}]";
                    Document.PosTerminalMerchantSlip = $"[{JsonSerializer.Serialize(slipToSave)}]";

                    Document.LannezoPosTerminalLogs.Add(paymentLog);

                    // The terminal log is saved before the payment is reported to the caller.
                    await InvoiceService.AddInvoiceTerminalLog(Document, paymentLog);

                    onPaymentsFinishedCallback.Invoke(payment);

                    // The payment step is locked after the payment is handed over, and the payment
                    // options are refreshed so they show the lock.
                    InvoicePaymentLocked = true;
                    await (RegisterNavigationContainer?.RegisterNavigationPaymentOptionsState.Refresh() ?? Task.CompletedTask);
                }
                else
                {
                    onPaymentsCancelledCallback.Invoke();
                }

            }
            else
            {
                LannezoPosTerminalLogDto paymentLog = new LannezoPosTerminalLogDto()
                {
                    Id = GuidHelper.GetUUID(),
                    TransactionDate = DateTime.Now,
                    Status = "Declined"
                };

                onPaymentsCancelledCallback.Invoke();
            }
        }
#endif

        private async Task SaveMonriTerminalLog(string request, ePayTrRsp response, bool success, Action<RegisterInvoicePayment> onPaymentsFinishedCallback, Action onPaymentsCancelledCallback)
        {
            if (response != null)
            {
                // Any exception in here is shown in a message box; then, unless a callback already
                // ran, the built payment is handed over, or else the cancel callback is invoked.
                RegisterInvoicePayment? pendingPayment = null;
                bool callbackInvoked = false;
                try
                {
                    TerminalService.LastMessage = Loc.GetPosHardwarePosTerminalProcessing();
                    InvoiceMonriPosTerminalLogDto paymentLog = Mapper.Map<InvoiceMonriPosTerminalLogDto>(response);

                    if (success)
                    {
                        // Here the keyword match ignores case, unlike the Lannezo path; the same
                        // fallback order follows.
                        PaymentMethodDto? selectedPaymentMethod = CodeTableCacheService.PaymentMethods
                        .FirstOrDefault(f => f.PosConnectionKeywords.ToUpper().Split(';').Contains(response.CardName?.Trim().ToUpper()));

                        if (selectedPaymentMethod == null)
                        {
                            var defaultCard = ParameterLoader.CommonParameters?.PosTerminalDefaultCard ?? string.Empty;

                            selectedPaymentMethod = CodeTableCacheService.PaymentMethods
                                .FirstOrDefault(f => f.Id == (defaultCard ?? string.Empty));
                        }

                        if (selectedPaymentMethod == null)
                        {
                            selectedPaymentMethod = CodeTableCacheService.PaymentMethods
                                .FirstOrDefault(f => f.Type == PaymentMethodType.Card);
                        }

                        // The authorized amount comes in minor units. For example, 1250 becomes
                        // 12.50.
                        decimal paymentOfCardAmount = response.AuthorizedAmount / 100m;

                        RegisterInvoicePayment payment = pendingPayment = new RegisterInvoicePayment
                        {
                            Id = GuidHelper.GetUUID(),
                            Amount = paymentOfCardAmount,
                            InvoiceId = Document.Id,
                            PaymentMethodObj = selectedPaymentMethod ?? new PaymentMethodDto
                            {
                                Id = "-1",
                                IsCash = false,
                                Name = "POS"
                            },
                            PaymentMethod = selectedPaymentMethod?.Id ?? "0",

                            AutoPayments = 1,

                            TerminalId = response.TerminalId,
                            RefferenceId = response.ReferenceNumber,
                            TransactionId = response.ApprovalCode,

                            CardNumber = response.PAN
                        };


                        SlipDto slipToSave =
                        new SlipDto
                        {
                            Identifier = paymentLog.Id,
                            TerminalID = paymentLog.TerminalId,
                            SourceID = "00",
                            SequentialNumber = paymentLog.AuthorizationSequence,
                            TransactionType = paymentLog.Type.ToString("D2"),
                            TransactionFlag = success ? "01" : "00",
                            TransactionNumber = paymentLog.InvoiceNumber.ToString("D6"),
                            BatchNumber = paymentLog.BatchNumber.ToString("D4"),
                            TransactionDate = paymentLog.TransactionDate.ToString("yyMMdd", CultureInfo.InvariantCulture),
                            TransactionTime = paymentLog.TransactionDate.ToString("HHmmss", CultureInfo.InvariantCulture),
                            TransactionAmount1 = SlipDto.FormatAmount(paymentLog.RequestedAmount, 12),
                            TransactionAmount2 = SlipDto.FormatAmount(paymentLog.AuthorizedAmount, 12),
                            AmountExponent = "+0",
                            AmountCurrency = SlipDto.MapCurrencyLabelToIsoNumeric(paymentLog.CurrencyLabel),
                            CardDataSource = paymentLog.ContactlessDevice ? "C" : string.Empty,
                            CardNumber = paymentLog.PAN,
                            ExpirationDate = paymentLog.CardExpirationDate,
                            AuthorizationCode = paymentLog.ApprovalCode,
                            TIDNumber = paymentLog.HostLogicalId,
                            MIDNumber = paymentLog.MID,
                            CompanyName = paymentLog.CardName,
                            DisplayMessage = !string.IsNullOrWhiteSpace(paymentLog.AuthorizationMessage) ? paymentLog.AuthorizationMessage : paymentLog.AuthorizationResultCodeString,
                            SignatureLinePrintFlag = paymentLog.PrintAuthorizationResultCode ? "1" : "0",
                            AcquirerName = paymentLog.AcquirerName,
                            FullResponseCode = paymentLog.AcquirerResponseCode,
                            TransactionStatus = paymentLog.Status,
                            PINBlock = paymentLog.PinBlock,
                            CardholderName = paymentLog.AdditionalCardInfo,
                            RRN = paymentLog.ReferenceNumber,
                            PINFlag = "0",
                            AvailableBalance = paymentLog.AccountBalance.HasValue ? SlipDto.FormatAmount(paymentLog.AccountBalance.Value, 12) : string.Empty,
                            FormattedTextToPrint = paymentLog.AcquirerTicketText,
                            DCCAmount = paymentLog.CashbackAmount.HasValue ? SlipDto.FormatAmount(paymentLog.CashbackAmount.Value, 12) : "000000000000",
                            LocalErrorId = null,
                            LocalPrint = (await TerminalService.GetSettings() ?? new PosHardwarePosTerminalSettings()).PrintWithMiteRen
                        };

                        // ResponseAsString is built only after every other slip field has been
                        // set.
                        slipToSave.ResponseAsString = SlipDto.BuildResponseAsString(slipToSave);

                        Document.TerminalSlip = $"[{JsonSerializer.Serialize(slipToSave)}]";
                        Document.PosTerminalMerchantSlip = $"[{JsonSerializer.Serialize(slipToSave)}]";

                        Document.MonriPosTerminalLogs.Add(paymentLog);

                        await InvoiceService.AddInvoiceTerminalLog(Document, paymentLog);
                        callbackInvoked = true;
                        onPaymentsFinishedCallback.Invoke(payment);

                        InvoicePaymentLocked = true;
                        await (RegisterNavigationContainer?.RegisterNavigationPaymentOptionsState.Refresh() ?? Task.CompletedTask);
                    }
                    else
                    {
                        callbackInvoked = true;
                        onPaymentsCancelledCallback.Invoke();
                    }
                }catch (Exception ex)
                {
                    await DialogService.ShowMessageBox(string.Empty, ex.Message);
                    if (!callbackInvoked)
                    {
                        if (pendingPayment != null)
                        {
                            onPaymentsFinishedCallback.Invoke(pendingPayment);
                        }
                        else
                        {
                            onPaymentsCancelledCallback.Invoke();
                        }
                    }
                }
            }
            else
            {
                InvoiceMonriPosTerminalLogDto paymentLog = new InvoiceMonriPosTerminalLogDto()
                {
                    Id = GuidHelper.GetUUID(),
                    TransactionDate = DateTime.Now,
                    Status = "Declined"
                };

                onPaymentsCancelledCallback.Invoke();
            }
        }

        public async ValueTask<bool> IsTextboxPasswordFocused()
        {
            // This asks the page script whether the password textbox currently has focus.
            return await JSInvoker.InvokeAsync<bool>("isTextboxPasswordFocused");
        }

#if INVOICE_VM_OTHER_MODEL // written against another model (SIKFiscalisation, MarketCode, GTracing/SpanParam, AddItem by group text, GroupConstants, InvoiceItemDto.UnitValue): none stands in this program; the callers' loyalty redemption is AddLoyaltyCardAsCashier (.LoyaltyAndAdvances)
        public async Task AddLoyalityPointItems(decimal usingValue)
        {
            // Loyalty items are only handled when SIKFiscalisation accepts the market code;
            // otherwise this call does nothing.
            if (SIKFiscalisation(ParameterLoader.CommonParameters.MarketCode))
            {
                using (await GTracing.StartActivityAsync(
                   $"{nameof(RegisterInvoiceViewModel)}.{nameof(AddLoyalityPointItems)}",
                   new SpanParam(nameof(usingValue), usingValue)))
                {
                    // The new benefit value is the current benefit lines' total (quantity times
                    // unit value, null treated as 0) plus usingValue. The old lines are replaced
                    // by a single line carrying that combined value.
                    decimal diff = Document.Items
                        .Where(f => f.IsLoyalityBenefit).Sum(s => s.Quantity * s.UnitValue).GetValueOrDefault() + usingValue;

                    if (diff > 0)
                    {
                        // The existing benefit lines are removed before the new one is added, so
                        // at most one loyalty benefit line remains.
                        await RemoveLoyalityBenefit();
                        // The value is passed as text formatted with the current culture.
                        await AddItem(GroupConstants.LOYALITY_GROUP_TEXT, diff.ToString());
                    }
                    else
                    {
                        // A combined value of zero or less leaves the invoice with no benefit line
                        // at all.
                        await RemoveLoyalityBenefit();
                    }
                }
            }

        }
#else
        public Task AddLoyalityPointItems(decimal usingValue) => AddLoyaltyCardAsCashier(usingValue);

#endif

        private static List<VATRatesWithAmounts> MergeVATRatesWithAmounts(List<InvoiceItemDto> items, decimal usingValue)
        {
            var vatWithAmounts = new List<VATRatesWithAmounts>();

            var groupedItems = items.GroupBy(f => f.VATRateId);

            // Items with no Value count as 0 here and in the group sums.
            decimal totalItemsValue = items.Sum(f => f.Value.GetValueOrDefault());

            foreach (var groupedItem in groupedItems)
            {
                // Each VAT group gets a share of usingValue in proportion to its item value. For
                // example, groups worth 60 and 40 with usingValue 10 get 6 and 4. An empty item
                // list yields an empty result, and no division happens.
                decimal amount = groupedItem.Sum(s => s.Value.GetValueOrDefault()) / totalItemsValue * usingValue;

                vatWithAmounts.Add(new VATRatesWithAmounts(
                    groupedItem.Key,
                    amount
                    ));
            }

            VATRatesWithAmounts? maxVat = vatWithAmounts.FirstOrDefault();

            if (maxVat != null)
            {
                // Any rounding remainder, rounded to 2 decimals, goes onto the first group so that
                // the amounts add back up to usingValue. For example, 10 split over three equal
                // groups gives 3.333… each, and the small difference lands on the first one.
                maxVat.Amount += (usingValue - vatWithAmounts.Sum(s => s.Amount)).RoundTo2();
            }

            return vatWithAmounts;
        }

        public async Task RemoveLoyalityBenefit()
        {
            if (Document.Items.Any(f => f.IsLoyalityBenefit))
            {
                // The list is copied first, because items are removed from the document while the
                // loop runs.
                var itemsToRemove = Document.Items.Where(f => f.IsLoyalityBenefit).ToList();

                foreach (var item in itemsToRemove)
                {
                    var command = new RemoveInvoiceItemCommand { InvoiceItemDto = item };
                    await Mediator.Send(command);

                    // The item is dropped locally only after the remove command has been sent for
                    // it.
                    UpdateDocumentItems(items => items.Remove(item));
                }
            }
        }

        public override RangeObservableCollection<RegisterInvoiceItem> GetDocumentItems()
        {
            try
            {
                var documentState = RegisterStateViewModel.RegisterState;

                // Sabranje svih stavki ciji se displeyed documentItemi trebaju updateati
                var items = new List<RegisterInvoiceItem>();
                // Compound editing shows the compound's sub-items instead of the document lines.
                // Sub-items that are not RegisterInvoiceItem are mapped into new instances.
                if ((documentState == RegisterInvoiceState.AddInvoiceCompoundItem
                    || documentState == RegisterInvoiceState.IssuedInvoicesCompound
                    || RegisterStateViewModel.IsCompoundEdit)
                    && CompoundItem != null)
                {
                    foreach (var item in CompoundItem.SubItems)
                    {
                        if (item is RegisterInvoiceItem mappedItem)
                        {
                            items.Add(mappedItem);
                        }
                        else if (item != null)
                        {
                            items.Add(Mapper.Map<RegisterInvoiceItem>(item));
                        }
                    }
                }
                else if (documentState == RegisterInvoiceState.AddInvoiceStart
                    || documentState == RegisterInvoiceState.EditInvoiceDisplayTotal
                    || documentState == RegisterInvoiceState.EditInvoiceStart
                    || documentState == RegisterInvoiceState.ReadyToEditInvoice
                    || documentState == RegisterInvoiceState.PaymentOptions || documentState == RegisterInvoiceState.InterimInvoice
                    || documentState == RegisterInvoiceState.Payment || documentState == RegisterInvoiceState.RegisterInvoiceBusy
                    || documentState == RegisterInvoiceState.Undefined)
                {
                    // In these states only lines that already are RegisterInvoiceItem are shown,
                    // and any other line is skipped. Any state not listed leaves the list empty,
                    // so every displayed line is removed below.
                    foreach (var item in Document.Items)
                    {
                        if (item is RegisterInvoiceItem mappedItem)
                        {
                            items.Add(mappedItem);
                        }
                    }
                }
                else if (documentState == RegisterInvoiceState.EditEstimateAutoCommitLine
                    || documentState == RegisterInvoiceState.EditEstimateCommitLine)
                {
                    foreach (var item in Document.Items)
                    {
                        if (item is RegisterInvoiceItem mappedItem)
                        {
                            items.Add(mappedItem);
                        }
                        else if (item != null)
                        {
                            items.Add(Mapper.Map<RegisterInvoiceItem>(item));
                        }
                    }
                }

                // Ako je vec u redu, ne diraj, vrati odmah.
                if (DisplayedDocumentItems.Count == items.Count)
                {
                    bool sameOrder = true;
                    for (var i = 0; i < items.Count; i++)
                    {
                        var displayed = DisplayedDocumentItems[i];
                        var source = items[i];

                        // Two lines count as the same when they are the same object or share an
                        // Id.
                        if (!ReferenceEquals(displayed, source) && displayed.Id != source.Id)
                        {
                            sameOrder = false;
                            break;
                        }
                    }

                    if (sameOrder)
                    {
                        for (var i = 0; i < items.Count; i++)
                        {
                            var displayed = DisplayedDocumentItems[i];
                            var source = items[i];

                            if (!ReferenceEquals(displayed, source))
                            {
                                SyncItem(displayed, source);
                            }
                        }

                        AdoptDisplayedItemReferences();
                        return DisplayedDocumentItems;
                    }
                }

                var itemIds = new HashSet<string>(items.Select(x => x.Id));
                // The loop walks backwards so that RemoveAt does not shift indices it has not
                // visited yet.
                for (int i = DisplayedDocumentItems.Count - 1; i >= 0; i--)
                {
                    if (!itemIds.Contains(DisplayedDocumentItems[i].Id))
                    {
                        DisplayedDocumentItems.RemoveAt(i);
                    }
                }
                // Za ove postojece, samo apliciraj mapper, da sacuva "Display Value"
                for (int i = 0; i < items.Count; i++)
                {
                    var source = items[i];

                    if (i < DisplayedDocumentItems.Count)
                    {
                        var displayed = DisplayedDocumentItems[i];
                        if (displayed.Id == source.Id)
                        {
                            if (!ReferenceEquals(displayed, source))
                            {
                                SyncItem(displayed, source);
                            }
                            continue;
                        }

                        // Ispada u uvjetu da je se uvrtio item u odredjeni index, ili se mijenja redoslijed.
                        // SourceItem trebat u novom indexu.
                        var existingIndex = -1;
                        // Only later positions are searched, because every index before i already
                        // matches the source order.
                        for (int j = i + 1; j < DisplayedDocumentItems.Count; j++)
                        {
                            if (DisplayedDocumentItems[j].Id == source.Id)
                            {
                                existingIndex = j;
                                break;
                            }
                        }

                        if (existingIndex >= 0)
                        {
                            var existing = DisplayedDocumentItems[existingIndex];
                            DisplayedDocumentItems.RemoveAt(existingIndex);
                            // A line found further down is moved rather than recreated, so the
                            // displayed object and its UI state survive a reorder.
                            DisplayedDocumentItems.Insert(i, existing);

                            if (!ReferenceEquals(existing, source))
                            {
                                SyncItem(existing, source);
                            }
                        }
                        else
                        {
                            // A line not shown yet is inserted as the source object itself.
                            DisplayedDocumentItems.Insert(i, source);
                        }
                    }
                    else
                    {
                        DisplayedDocumentItems.Add(source);
                    }
                }

                AdoptDisplayedItemReferences();
                return DisplayedDocumentItems;
            }
            catch
            {
                // Any failure returns a new empty collection, not DisplayedDocumentItems.
                return new RangeObservableCollection<RegisterInvoiceItem>();
            }
        }

        private void AdoptDisplayedItemReferences()
        {
            // This uses the same compound condition as GetDocumentItems, so the positions line up
            // with the list built there.
            var documentItems = (RegisterStateViewModel.RegisterState == RegisterInvoiceState.AddInvoiceCompoundItem
                || RegisterStateViewModel.RegisterState == RegisterInvoiceState.IssuedInvoicesCompound
                || RegisterStateViewModel.IsCompoundEdit)
                && CompoundItem != null
                ? CompoundItem.SubItems
                : Document.Items;

            for (var i = 0; i < documentItems.Count; i++)
            {
                var displayedItem = i < DisplayedDocumentItems.Count && DisplayedDocumentItems[i].Id == documentItems[i].Id
                    ? DisplayedDocumentItems[i]
                    : DisplayedDocumentItems.FirstOrDefault(item => item.Id == documentItems[i].Id);

                if (displayedItem != null)
                {
                    // The document (or compound) list is given the displayed instances, so both
                    // lists share the same objects and grid edits reach the document.
                    documentItems[i] = displayedItem;
                }
            }
        }

        private void SyncItem(RegisterInvoiceItem target, RegisterInvoiceItem source)
        {
            // These UI flags are saved because Mapper.Map would otherwise overwrite them with the
            // source's values.
            var insufficientMarginAlerted = target.InsufficientMarginAlerted;
            var isDeleting = target.IsDeleting;
            var isInserting = target.IsInserting;

            Mapper.Map(source, target);

            target.InsufficientMarginAlerted = insufficientMarginAlerted;
            target.IsDeleting = isDeleting;
            target.IsInserting = isInserting;
        }
    }
}

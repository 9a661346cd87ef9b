/*
 * Handles the card-terminal side of a register invoice and the dialogs that link a void invoice to
 * the invoice it reverses. InitializePosTerminalPayment starts a terminal transaction for the
 * current Document and routes the terminal's answer, by terminal kind, to a handler. Each handler
 * writes a log entry onto the Document, sends it to InvoiceService, and reports the outcome
 * through either a finished callback carrying a RegisterInvoicePayment or a cancelled callback.
 * The connection dialogs write reference fields onto the same Document, reprice the payment
 * models, set the void status and persist through UpdateVoidRef.
 */
using System.Text.Json;
using AutoMapper;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.Models.Lannezo.Request;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Utilities;
using miteRen.Presentation.Client.Shared.Components.Register;
using SIX.TimApi;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
	#region Connected

	/// <summary>
	/// Checks a picked invoice against the current document before voiding. Discounts must match
	/// after rounding to two decimals. Each negative-quantity line of the document must then find a
	/// line in the picked invoice with the same ItemCode, equal rounded price and discount, and a
	/// quantity at least as large as the returned amount. Example: a line of -3 at 5.00 fits an
	/// invoice line of 4 at 5.00, but not one of 2. The first failure ends the check.
	/// </summary>
	private (bool, string) ValidateConnectedInvoiceForVoid(InvoiceDto selectedInvoice)
	{
		if (selectedInvoice.DiscountPercent.GetValueOrDefault().RoundTo2() != Document.DiscountPercent.GetValueOrDefault().RoundTo2())
		{
			return (false, Loc.GetInvoicesInvoiceDiscountNotMatch());
		}

		// Only returned lines (negative quantity) are compared, and positive lines are ignored.
		// Mapping to InvoiceItemDto lets both sides be compared on the same fields.
		foreach (InvoiceItemDto item in Mapper.Map<List<InvoiceItemDto>>(Document.Items).Where((invoiceItem) => invoiceItem.Quantity < 0))
		{
			List<InvoiceItemDto> invoiceItems = selectedInvoice.Items.Where((invoiceItem) => invoiceItem.ItemCode.Equals(item.ItemCode)).ToList();

			if (invoiceItems.Count == 0)
			{
				// No line with this item code exists, so the check fails without a message text.
				return (false, string.Empty);
			}

			// Any one candidate line may satisfy the rule. The returned quantity is negated so it
			// can be compared with the invoice's positive quantity.
			if (!invoiceItems.Any((fittingItem) => (item.Quantity * -1).RoundTo2() <= fittingItem.Quantity.RoundTo2() && item.DiscountPercent.RoundTo2() == fittingItem.DiscountPercent.RoundTo2() && item.Price.RoundTo2() == fittingItem.Price.RoundTo2()))
			{
				return (false, Loc.GetDialogsInvoiceConnectReturnNotMatch());
			}
		}

		return (true, string.Empty);
	}

	/// <summary>
	/// On Confirm with data, copies the chosen reference invoice onto the Document, reprices and
	/// persists it, then returns true. Any other outcome leaves the Document untouched and returns
	/// false.
	/// </summary>
	private async Task<bool> ShowBackendConnectionDialog(Dictionary<string, object>? param = null)
	{
		SDialogResult result = await DialogService.Show<InvoiceVoidConnectDialogContent>(Loc.GetDialogsInvoiceConnectTitle(), (o) =>
		{
			o.Add(nameof(InvoiceVoidConnectDialogContent.Country), Country);
			// The validator is passed as a delegate so the dialog can test each invoice the user
			// picks before confirming.
			o.Add(nameof(InvoiceVoidConnectDialogContent.IsManualVoidValid), new Func<InvoiceDto, (bool, string)>(ValidateConnectedInvoiceForVoid));
		}, (o) =>
		{
			o.MaxWidth = "500px";
			o.AddConfirmCancelButton();
		}).Result!;

		// The cast of Data below relies on this dialog returning an InvoiceVoidConnectionModel on
		// Confirm.
		if (result != null && result.Data != null && result.BtnId != null && result.BtnId.ButtonId == SDialogButtonId.Confirm)
		{
			InvoiceVoidConnectionModel data = (InvoiceVoidConnectionModel)result.Data;
			Document.VoidConnectionType = VoidConnectionType.Backend;
			Document.RefInvoiceStorage = RefInvoiceStorage.Device;
			Document.RefInvoiceNumber = data.Number;
			Document.RefInvoiceYear = data.SelectedYear;
			Document.RefInvoiceBusinessPremiseId = data.BusinessPremise;
			Document.RefInvoiceElectroniceDeviceId = data.ElectronicDevice;
			Document.RefInvoiceIssueDateTime = data.SelectedDate;

			// The total is recomputed after the reference fields are set. The summary model takes
			// the same value, so both show one price.
			PaymentMethodsModel!.Price = GetInvoiceSummary();
			PaymentSummaryModel!.Price = PaymentMethodsModel!.Price;
			Document.LegalPerson = Document.ToLegalPersonDto();

			// Status is Voiding, not Voided, when a reference exists. It is set before
			// UpdateVoidRef so the stored record carries it.
			Document.VoidStatus = InvoiceVoidStatus.Voiding;
			await UpdateVoidRef(Document);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Same flow as the backend dialog, but the reference is a paper invoice-book entry (set,
	/// serial and invoice number, date), and the dialog takes no parameters.
	/// </summary>
	private async Task<bool> ShowSalesBookConnectionDialog(Dictionary<string, object>? param = null)
	{
		SDialogResult result = await DialogService.Show<InvoiceVoidConnectSalesBookDialogContent>(Loc.GetDialogsInvoiceConnectTitle(), (o) =>
		{
		}, (o) =>
		{
			o.MaxWidth = "500px";
			o.MinWidth = "500px";
			o.AddConfirmCancelButton();
		}).Result!;

		if (result != null && result.Data != null && result.BtnId != null && result.BtnId.ButtonId == SDialogButtonId.Confirm)
		{
			InvoiceVoidSalesBookConnectionModel data = (InvoiceVoidSalesBookConnectionModel)result.Data;
			Document.VoidConnectionType = VoidConnectionType.SalesBook;
			Document.RefInvoiceStorage = RefInvoiceStorage.InvoiceBook;
			Document.RefSalesBookInvoiceNumber = data.InvoiceNumber;
			Document.RefSalesBookSetNumber = data.SetNumber;
			Document.RefSalesBookSerialNumber = data.SerialNumber;
			Document.RefSalesBookInvoiceDate = data.InvoiceDate;

			PaymentMethodsModel!.Price = GetInvoiceSummary();
			PaymentSummaryModel!.Price = PaymentMethodsModel!.Price;
			Document.LegalPerson = Document.ToLegalPersonDto();

			Document.VoidStatus = InvoiceVoidStatus.Voiding;
			await UpdateVoidRef(Document);

			return true;
		}

		return false;
	}

	/// <summary>
	/// With no reference, the document goes straight to Voided, and UpdateVoidRef's task is
	/// returned for the caller to await.
	/// </summary>
	private Task<bool> ShowNoConnectionDialog()
	{
		Document.VoidConnectionType = VoidConnectionType.None;
		Document.VoidStatus = InvoiceVoidStatus.Voided;
		return UpdateVoidRef(Document);
	}

	#endregion

	/// <summary>
	/// Opens the cash drawer on the printer chosen in the default print settings.
	/// </summary>
	public async Task OpenRegisterRequest()
	{
		PrintSettingsDto printSetting = await PrintService.GetDefaultSettings();
		await PrintService.OpenCashDrawer(printSetting.SelectedPrinter);
	}

	/// <summary>
	/// The lambda runs when the terminal answers and dispatches on the terminal kind; unknown kinds
	/// cancel. Both callbacks are owned by the caller, and each path is meant to end in exactly one
	/// of them.
	/// </summary>
	public async Task InitializePosTerminalPayment(decimal amount, Action<RegisterInvoicePayment> onPaymentsFinishedCallback, Action onPaymentsCancelledCallback, Func<Task> onPrintingFailed)
	{
		await TerminalService.BeginTransaction(Document.Id, amount, async (POSTerminalResponseDto response) =>
		{
			try
			{
				switch (response.POSTerminal)
				{
					case POSTerminal.Bankart:
						await SaveBankartTerminalLog(response.Request as string, response.Response as POSTerminalResponse, onPaymentsFinishedCallback, onPaymentsCancelledCallback, onPrintingFailed);
						break;
					case POSTerminal.SIXPayments:
						// For this kind, Response is either a completed TransactionResponse or a
						// TimException failure. Any other type matches neither branch, so no
						// callback is invoked here.
						if (response.Response is TransactionResponse)
						{
							await SaveSIXPaymentsTerminalLog(response.Request as string, response.Response as TransactionResponse, onPaymentsFinishedCallback, onPaymentsCancelledCallback);
						}
						else if (response.Response is TimException)
						{
							await ProcessFinishedPosPaymentResultAsync(response.Response as TimException, response.Request as string, onPaymentsCancelledCallback);
						}
						break;
					case POSTerminal.Lannezo:
						await ProcessFinishedPosPaymentResultAsync(response.Response as LannezoResponse, response.Request as string, onPaymentsFinishedCallback, onPaymentsCancelledCallback);
						break;
					case POSTerminal.Monri:
						await SaveMonriTerminalLog(response.Request as string, response.Response as Dratetia.ePay.Messages.ePayTrRsp, response.Success, onPaymentsFinishedCallback, onPaymentsCancelledCallback);
						break;
					default:
						onPaymentsCancelledCallback.Invoke();
						break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions escaping a handler are shown and treated as a cancel. Handlers that
				// catch their own exceptions never reach this block.
				await DialogService.ShowMessageBox(string.Empty, ex.Message);
				onPaymentsCancelledCallback.Invoke();
			}
			finally
			{
				// Runs after every response, whatever the outcome, pushing false to View when View
				// exists.
				TerminalService.View?.OnNext(false);
			}
		}, false, CancellationToken.None, onPaymentsCancelledCallback);
	}

	/// <summary>
	/// A non-null response builds a log entry. On success it picks a payment method, appends the
	/// response to the document's slips, stores the log and hands over the payment. On failure it
	/// stores the log, may print the failure slip and cancels. A null response is logged as "No
	/// response!" and cancels.
	/// </summary>
	private async Task SaveBankartTerminalLog(string? request, POSTerminalResponse? response, Action<RegisterInvoicePayment> onPaymentsFinishedCallback, Action onPaymentsCancelledCallback, Func<Task> onPrintingFailed)
	{
		if (response != null)
		{
			// After an exception, unless a callback already ran, the built payment is handed
			// over, or else the cancel callback is invoked.
			RegisterInvoicePayment? pendingPayment = null;
			bool callbackInvoked = false;
			try
			{
				PosHardwarePosTerminalSettings? settings = await TerminalService.GetSettings();

				// With PrintWithMiteRen on, the response is flagged for local printing. The flag
				// is set before the response is serialized into the log and the slips, so it is
				// stored with them.
				if (settings?.PrintWithMiteRen == true)
				{
					response.LocalPrint = true;
				}

				TerminalService.LastMessage = Loc.GetPosHardwarePosTerminalProcessing();

				// Amount and DateTime are converted by POSTerminalHelper from the terminal's raw
				// fields. PaymentVoid holds one tag for a payment on a non-voided document and
				// another for any void state.
				InvoicePosTerminalLogDto invoicePosTerminalLogDto = new()
				{
					Id = GuidHelper.GetUUID(),
					Amount = POSTerminalHelper.GetTransactionAmount(response.TransactionAmount1),
					InvoiceId = Document.Id,
					PosRequest = request ?? string.Empty,
					DateTime = POSTerminalHelper.GetDateTime(response.TransactionDate, response.TransactionTime),
					DeviceId = response.TerminalID,
					TerminalId = response.TerminalID,
					CardName = response.CompanyName,
					RefferenceId = response.AuthorizationCode,
					TransactionId = response.TransactionNumber,
					ErrorId = response.LocalErrorId.ToString()!,
					When = DateTime.Now,
					PaymentVoid = Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO",
					Slip = JsonSerializer.Serialize(response)
				};

				// The raw response text is kept alongside the serialized slip.
				invoicePosTerminalLogDto.Responses.Add(response.ResponseAsString);

				if (response.PaymentSuccess())
				{
					// Each method's PosConnectionKeywords is uppercased and split on ';', then
					// matched against the trimmed, uppercased card name. Example: keywords
					// "visa;maestro" match CompanyName " Visa ". The first matching method wins.
					PaymentMethodDto? paymentMethod = CodeTableCacheService.PaymentMethods.FirstOrDefault((f) => f.PosConnectionKeywords.ToUpper().Split(';').Contains(response.CompanyName?.Trim().ToUpper()));

					// The fallback is the configured default card id. If that also finds nothing,
					// the payment gets a placeholder method object with Id "-1" and PaymentMethod
					// "0".
					if (paymentMethod == null)
					{
						string? defaultCard = CommonParameters.PosTerminalDefaultCard;
						paymentMethod = CodeTableCacheService.PaymentMethods.FirstOrDefault((f) => f.Id == (defaultCard ?? string.Empty));
					}

					// Assigned to pendingPayment in the same expression, so the catch block can
					// still deliver it if a later step throws.
					RegisterInvoicePayment payment = pendingPayment = new()
					{
						Id = GuidHelper.GetUUID(),
						Amount = POSTerminalHelper.GetTransactionAmount(response.TransactionAmount1),
						InvoiceId = Document.Id,
						PaymentMethodObj = paymentMethod ?? new() { Id = "-1", IsCash = false, Name = "POS" },
						PaymentMethod = paymentMethod?.Id ?? "0",
						AutoPayments = 1,
						TerminalId = response.TerminalID,
						RefferenceId = response.AuthorizationCode,
						TransactionId = response.TransactionNumber
					};

					// TerminalSlip holds a JSON array of every successful response, so split card
					// payments accumulate. If the stored text deserializes to null, the field is
					// left unchanged.
					if (!string.IsNullOrEmpty(Document.TerminalSlip))
					{
						List<POSTerminalResponse>? terminalSlips = JsonSerializer.Deserialize<List<POSTerminalResponse>>(Document.TerminalSlip);
						if (terminalSlips != null)
						{
							terminalSlips.Add(response);
							Document.TerminalSlip = JsonSerializer.Serialize(terminalSlips);
						}
					}
					else
					{
						Document.TerminalSlip = JsonSerializer.Serialize(new List<POSTerminalResponse>() { response });
					}

					Document.PosTerminalLogs.Add(invoicePosTerminalLogDto);
					await InvoiceService.AddInvoiceTerminalLog(Document, invoicePosTerminalLogDto);
					// The flag is set before the callback, so an exception from the callback or
					// from later steps does not fire a second callback.
					callbackInvoked = true;
					onPaymentsFinishedCallback.Invoke(payment);
					// The payment lock and the navigation refresh happen after the callback. The
					// refresh is skipped when there is no navigation container.
					InvoicePaymentLocked = true;
					await (RegisterNavigationContainer?.RegisterNavigationPaymentOptionsState.Refresh() ?? Task.CompletedTask);
				}
				else
				{
					// On failure, ErrorId is rebuilt null-safely, giving an empty string when
					// LocalErrorId is null.
					invoicePosTerminalLogDto.ErrorId = response.LocalErrorId?.ToString() ?? string.Empty;
					Document.PosTerminalLogs.Add(invoicePosTerminalLogDto);
					await InvoiceService.AddInvoiceTerminalLog(Document, invoicePosTerminalLogDto);

					// The failure slip is printed only when there is response text, local printing
					// is on, and LocalErrorId is not 8. A throwaway InvoiceDto carries the
					// one-response slip array to the printer.
					if (!string.IsNullOrEmpty(response.ResponseAsString) && settings?.PrintWithMiteRen == true && response.LocalErrorId.GetValueOrDefault() != 8)
					{
						InvoiceDto invoice = new()
						{
							PosTerminalSlip = JsonSerializer.Serialize(new List<POSTerminalResponse>() { response })
						};

						await PrintService.PrintPosSlip(invoice, onPrintingFailed, false);
					}

					callbackInvoked = true;
					onPaymentsCancelledCallback.Invoke();
				}
			}
			catch (Exception ex)
			{
				await DialogService.ShowMessageBox(string.Empty, ex.Message);
				// Only when no callback has run yet: a built payment is still delivered, otherwise
				// the attempt is cancelled.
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
			// Because response is null in this branch, the log has no amount, card or transaction
			// data.
			InvoicePosTerminalLogDto invoicePosTerminalLogDto = new()
			{
				Id = GuidHelper.GetUUID(),
				PosRequest = request ?? string.Empty,
				DateTime = response != null ? POSTerminalHelper.GetDateTime(response.TransactionDate, response.TransactionTime) : null,
				InvoiceId = Document.Id,
				When = DateTime.Now,
				PaymentVoid = Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO"
			};

			invoicePosTerminalLogDto.Responses.Add("No response!");
			Document.PosTerminalLogs.Add(invoicePosTerminalLogDto);
			await InvoiceService.AddInvoiceTerminalLog(Document, invoicePosTerminalLogDto);
			onPaymentsCancelledCallback.Invoke();
		}
	}

	/// <summary>
	/// There is no success/failure branch here. Every run that completes without throwing hands
	/// over a payment. All reads of response are null-conditional, so a null response yields a zero
	/// amount and empty strings instead of failing.
	/// </summary>
	private async Task SaveSIXPaymentsTerminalLog(string? request, TransactionResponse? response, Action<RegisterInvoicePayment> onPaymentsFinishedCallback, Action onPaymentsCancelledCallback)
	{
		// After an exception, unless a callback already ran, the built payment is handed over, or
		// else the cancel callback is invoked.
		RegisterInvoicePayment? pendingPayment = null;
		bool callbackInvoked = false;
		try
		{
			PosHardwarePosTerminalSettings? settings = await TerminalService.GetSettings();

			InvoiceSIXPaymentsPosTerminalLogDto invoicePosTerminalLogDto = new()
			{
				Id = GuidHelper.GetUUID(),
				Amount = response?.Amount.DecValue ?? 0M,
				InvoiceId = Document.Id,

				PosRequest = request ?? string.Empty,
				PosResponse = System.Text.Json.JsonSerializer.Serialize(response),

				DateTime = response?.TransactionInformation.TimeStamp,
				DeviceId = CurrentPosDevice.ElectronicDeviceID,
				TerminalId = settings?.TerminalId ?? string.Empty,
				CardName = response?.CardData.BrandName ?? string.Empty,
				ReferenceId = response?.TransactionInformation.TransSeq ?? string.Empty,
				TransactionId = response?.TransactionInformation.SixTrxRefNum ?? string.Empty,
				ErrorId = string.Empty,
				When = DateTime.Now,
				PaymentVoid = Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO",
				Slip = response?.PrintData.CardholderReceipt ?? string.Empty,
				MerchantSlip = response?.PrintData.MerchantReceipt ?? string.Empty,
				AutorizationCode = response?.TransactionInformation.AuthCode ?? string.Empty,

				CashierId = (LoginService.CurrentCashier?.Id) ?? string.Empty,
				Cashier = (LoginService.CurrentCashier?.Name) ?? string.Empty
			};



			// Same keyword matching as the other handler, but on the card brand name. When
			// response is null, the lookup value is null, so no keywords match and the default
			// card is used.
			PaymentMethodDto? paymentMethod = CodeTableCacheService.PaymentMethods.FirstOrDefault((f) => f.PosConnectionKeywords.ToUpper().Split(';').Contains(response?.CardData.BrandName.Trim().ToUpper()));

			if (paymentMethod == null)
			{
				string? defaultCard = CommonParameters.PosTerminalDefaultCard;
				paymentMethod = CodeTableCacheService.PaymentMethods.FirstOrDefault((f) => f.Id == (defaultCard ?? string.Empty));
			}

			// Here RefferenceId takes TransRef, while the log's ReferenceId and both TransactionId
			// fields take TransSeq.
			RegisterInvoicePayment payment = pendingPayment = new()
			{
				Id = GuidHelper.GetUUID(),
				Amount = response?.Amount.DecValue ?? 0M,
				InvoiceId = Document.Id,
				PaymentMethodObj = paymentMethod ?? new() { Id = "-1", IsCash = false, Name = response?.CardData.BrandName ?? string.Empty },
				PaymentMethod = paymentMethod?.Id ?? "0",
				AutoPayments = 1,
				TerminalId = settings?.TerminalId ?? string.Empty,
				RefferenceId = response?.TransactionInformation.TransRef ?? string.Empty,
				TransactionId = response?.TransactionInformation.TransSeq ?? string.Empty
			};

			// PosTerminalMerchantSlip is a JSON array of merchant receipt texts; a missing receipt
			// adds an empty string. If the stored text deserializes to null, the field is left
			// unchanged.
			if (!string.IsNullOrEmpty(Document.PosTerminalMerchantSlip))
			{
				List<string>? terminalSlips = JsonSerializer.Deserialize<List<string>>(Document.PosTerminalMerchantSlip);
				if (terminalSlips != null)
				{
					terminalSlips.Add(response?.PrintData.MerchantReceipt ?? string.Empty);
					Document.PosTerminalMerchantSlip = JsonSerializer.Serialize(terminalSlips);
				}
			}
			else
			{
				Document.PosTerminalMerchantSlip = JsonSerializer.Serialize(new List<string>() { response?.PrintData.MerchantReceipt ?? string.Empty });
			}

			// The entry goes into a log list separate from PosTerminalLogs, which the other
			// handler uses.
			Document.SIXPaymentsPosTerminalLogs.Add(invoicePosTerminalLogDto);

			// The lock and the server log are done before the finished callback, so the payment
			// reaches the caller only after the log call returns. If the log call throws, the
			// payment is still handed over.
			InvoicePaymentLocked = true;
			await InvoiceService.AddInvoiceTerminalLog(Document, invoicePosTerminalLogDto);
			callbackInvoked = true;
			onPaymentsFinishedCallback.Invoke(payment);
		}
		catch (Exception ex)
		{
			// Unlike the other handler, the message is wrapped by Loc.GetExceptionError before it
			// is shown.
			await DialogService.ShowMessageBox(string.Empty, Loc.GetExceptionError(ex.Message));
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
}

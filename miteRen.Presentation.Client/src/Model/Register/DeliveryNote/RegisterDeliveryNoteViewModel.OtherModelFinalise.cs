using System.Collections.Concurrent;
using System.Diagnostics;
using DevExpress.XtraReports.UI;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document;
using miteRen.Presentation.Client.Model.DeliveryNote;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Register;

using System;
using System.Linq;
using System.Security;
using miteRen.Common;
using Telerik.Blazor;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>, IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version, written against another model (Strings, DialogService.FromContext/FromComponent, SalesDocumentItemAdd, SalesItemEdit, ItemsSearchEAN, FinaliseDocumentWithDraft, Fields: none exist); no caller uses these members: the build takes item adding from AddSelectedItemRequest (RegisterDeliveryNoteViewModel.cs) and issuing from FinishDeliveryNote (RegisterDeliveryNoteViewModel.IssueAndEdit.cs)
	#region Methods

	public override Task FinaliseEmptyDocument()
	{
		// An empty document goes through the normal finalisation path with all its checks.
		return FinaliseDocument();
	}

	public override async Task<bool> IsReadyForSearch()
	{
		// Waits on the same handle the EAN search uses, so this check never overlaps a search in
		// progress. The finally block releases it on every path, including the early false.
		await ItemsSearchEAN.WaitHandle.WaitAsync(CancellationToken.None);

		try
		{
			// Once initialisation has been cancelled, both token sources are cancelled and
			// disposed here and the session counts as unusable. Callers get false and must not
			// search. A later call would touch disposed sources, so this branch is terminal for
			// the session.
			if (initialisingSessionCancellationTokenSource.IsCancellationRequested)
			{
				SessionInvalidCancellationTokenSource.Cancel();
				SessionInvalidCancellationTokenSource.Dispose();
				initialisingSessionCancellationTokenSource.Cancel();
				initialisingSessionCancellationTokenSource.Dispose();

				return false;
			}

			return true;
		}
		finally
		{
			ItemsSearchEAN.WaitHandle.Release();
		}
	}

	public override async Task SetTransactionType()
	{
		// Fills the list only while it is empty, so repeated calls do not add duplicates. The
		// order is fixed: None, Trans, FixWriteOff, Takeover, DeliveryNoteRetail. Types missing
		// from the configured set are skipped, so an empty configuration leaves the list empty.
		if (!Fields.TransactionType.Items.Any())
		{
			var tt = CommonParameters.SpecifiedTransactionTypes
				.Select(s => new TransactionTypeModel { Id = s.Key, Name = s.Value.ToString() });

			var ttList = new List<TransactionTypeModel>();
			var noneTransactionTypeItem = tt.FirstOrDefault(f => f.Id == TransactionType.None);

			if (noneTransactionTypeItem != null)
			{
				ttList.Add(noneTransactionTypeItem);
			}

			var transactionTypeItem = tt.FirstOrDefault(f => f.Id == TransactionType.Trans);

			if (transactionTypeItem != null)
			{
				ttList.Add(transactionTypeItem);
			}

			var writeOffTransactionTypeItem = tt.FirstOrDefault(f => f.Id == TransactionType.FixWriteOff);

			if (writeOffTransactionTypeItem != null)
			{
				ttList.Add(writeOffTransactionTypeItem);
			}

			var takeoverTransactionTypeItem = tt.FirstOrDefault(f => f.Id == TransactionType.Takeover);

			if (takeoverTransactionTypeItem != null)
			{
				ttList.Add(takeoverTransactionTypeItem);
			}

			var deliveryNoteRetailItem = tt.FirstOrDefault(f => f.Id == TransactionType.DeliveryNoteRetail);

			if (deliveryNoteRetailItem != null)
			{
				ttList.Add(deliveryNoteRetailItem);
			}

			Fields.TransactionType.Items.AddRange(ttList);
		}
	}

	public async Task ItemAddManual(ItemDto item, CancellationToken cancellationToken = default)
	{
		void NotFoundAction() => DialogService.ShowInfoMessage(Loc.GetElementWithThatDataCouldNotBeFound(item.Id));

		if (item != null)
		{
			RegisterDeliveryNoteItem i;

			// With identical-line checking on, an existing line matches only when code, first
			// discount and price are all equal. Otherwise the code alone matches. A match opens
			// that line for editing instead of adding a new one.
			if (CommonParameters.ItemSearchCheckForIdenticalLines)
			{
				i = Document.Items.FirstOrDefault(f => f.ItemCode == item.Id && f.DiscountPercent == item.DiscountPercent && f.ItemPrice == item.Price);
			}
			else
			{
				i = Document.Items.FirstOrDefault(f => f.ItemCode == item.Id);
			}

			if (i != null)
			{
				var itemFromDialog = await ShowAddItem(i, true, cancellationToken);

				SelectedItem = itemFromDialog;

				if (SelectedItem != null)
				{
					await ItemChange(SelectedItem, false, cancellationToken);
				}
				return;
			}

			// Equality is the limit. Adding is refused once the document holds exactly the
			// configured number of lines.
			if (NumberOfItemsInDocument == CommonParameters.DocumentLines)
			{
				DialogService.ShowInfoMessage(Loc.MaximumOfItemsOnTheDocument(CommonParameters.DocumentLines));
				return;
			}

			var legalOptions = DialogService.FromContext("Details")
						.OnLeft(async _ => await BarcodeManualTable(), text: Loc.Back)
						.SetHeader(Strings.NotificationTitle)
						.SetBodyText(Strings.ItemNotInProduct)
						.SetInfoColor()
						.AddButton(Strings.AddToProduct, color: ButtonKind.Info, result: ButtonResult.Submit)
						.AddCancelButton();

			legalOptions.Configure(opt =>
			{
				opt.MinWidth = "800px";
				opt.AddConfirmCancelButton();
			});

			var dialog = await legalOptions.ShowAsync();

			var result = await dialog.GetReturnValueAsync<ButtonResult>();

			if (result != ButtonResult.Submit)
			{
				return;
			}

			// Keeps the price and discount from the incoming item before the lookup overwrites
			// them. If the lookup changed either, both are restored, so a manually edited price
			// and first discount win. The second and third discounts and the VAT values from the
			// lookup still apply.
			var discountLegit = item.DiscountPercent;
			var priceOfItemYouEditted = item.Price;

			var itemPriceInfo = await GetPricesAndDiscountsInfoForItem(item, cancellationToken);
			if (itemPriceInfo != null)
			{
				item.Price = itemPriceInfo.Price;
				item.DiscountPercent = itemPriceInfo.DiscountPercent;
				item.DiscountPercent2 = itemPriceInfo.DiscountPercent2;
				item.DiscountPercent3 = itemPriceInfo.DiscountPercent3;
				item.DDV = itemPriceInfo.VAT;
				item.VATID = itemPriceInfo.VATRate;
			}

			if (discountLegit != item.DiscountPercent || priceOfItemYouEditted != item.Price)
			{
				item.DiscountPercent = discountLegit;
				item.Price = priceOfItemYouEditted;
			}

			var itemIT = await GetItem(item, cancellationToken: cancellationToken);

			if (itemIT == null)
			{
				NotFoundAction();
				return;
			}

			var parameters = new SDialogParameters();

			parameters.Add("Item", itemIT);
			parameters.Add("ItemCheck", (ItemInventoryCheck)CommonParameters.InventoryCheckOnItemAdded);
			parameters.Add("PriceSegments", CodeTableCacheService.PriceSegments);
			parameters.Add("DefaultPriceSegment", CurrentPosDevice.DefaultPriceSegment);
			parameters.Add("Comment", item.Comment);

			if (Document.LegalPerson != null)
			{
				parameters.Add("LegalPerson", Document.LegalPerson);
			}

			parameters.Add("Currency", Currency);
			parameters.Add("ParameterLoader", ParameterLoader);
			parameters.Add("DocumentItem", item);
			parameters.Add("TransactionType", Document.TransactionType);

			void HandleDialogOptions(SDialogOptions d)
			{
				d.MinWidth = "600px";
				d.MinHeight = "675px";
				d.AddConfirmCancelButton();
			}

			List<DeliveryNoteItemDto> subitems;

			var itemAddedDialog = DialogService.FromComponent<SalesDocumentItemAdd, List<DeliveryNoteItemDto>>(parameters)
				.AddAction(Strings.Details, ButtonResult.Details, position: ButtonPosition.Left)
				.AddCancelButton()
				.AddConfirmButton(Loc.AddProduct)
				.AddSubmitButton(Loc.QuoteRegister_AddToQuote)
				.OnDetail(async result =>
					{
						DeliveryNoteItemDto itemData = null;
						ButtonResult button;

						switch (result)
						{
							case IList<DeliveryNoteItemDto> data:
								{
									// The dialog returns the main item first and its sub-items
									// after it. This split relies on that order.
									itemData = data.First();
									subitems = data.Skip(1).ToList();

									var editDialog = DialogService.FromContext().FromComponent<SalesItemEdit, DeliveryNoteItemDto>(new SDialogParameters
									{
										{ "Item", itemData },
										{ "ItemCheck", (ItemInventoryCheck)CommonParameters.InventoryCheckOnItemAdded },
										{ "PriceSegments", CodeTableCacheService.PriceSegments },
										{ "DefaultPriceSegment", CurrentPosDevice.DefaultPriceSegment },
										{ "Currency", Currency },
										{"Comment",item.Comment }
									}).OnLeft(async _ =>
									{
										DialogService.HideAll();

										var itemFromDialog = await ShowNoteAddItem(item, true, cancellationToken);

										var subitems = (itemFromDialog as IList<DeliveryNoteItemDto>)?.Skip(1).ToList();
										itemFromDialog.SubItems = subitems;
										await AddItemToDocument(itemFromDialog, subitems, cancellationToken: cancellationToken);

										await EditItem(itemFromDialog, Document.Items.FirstOrDefault(f => f.Id.Equals(itemFromDialog.Id)), false, cancellationToken);
									}, text: Loc.Back)
									.InHorizontalContainer()
									.AddButton(Loc.RemoveSubItem, positionLeft: true, color: ButtonKind.Error, result: ButtonResult.Submit);

									HandleDialogOptions(editDialog.Options);

									button = (await editDialog.ShowAsync()).GetReturnValue<ButtonResult>();
									break;
								}
							default:
								{
									button = ButtonResult.Cancel;
									break;
								}
						}

						// Cancelling the edit asks whether to drop all sub-items. Confirming
						// clears them and closes with Ok. Declining closes with the original
						// Cancel.
						if (button == ButtonResult.Cancel)
						{
							var modalOptions = DialogService.FromContext()
								.SetHeader(Strings.NotificationTitle)
								.SetBodyText(Strings.RemoveAllSubitemsQuestion)
								.SetInfoColor()
								.AddButton(Strings.RemoveSubItem, ButtonKind.Error)
								.AddCancelButton();

							modalOptions.Configure(o => o.EnterConfirms = true);

							var dialog = await modalOptions.ShowAsync();
							var text = await dialog.GetReturnValueAsync<ButtonResult>();

							if (text == ButtonResult.Cancel)
							{
								DialogService.Popups.CloseByResult(button);
								return;
							}

							if (itemData != null) { itemData.SubItems = null; }
							DialogService.Popups.CloseByResult(ButtonResult.Ok);

						}

						if (button == ButtonResult.Submit)
						{
							// Opens the add dialog for the first sub-item only, mapped to an item.
							ItemDto mappedItem = Mapper.Map<ItemDto>(itemData.SubItems.First());
							var item = await ShowNoteAddItem(mappedItem, true, cancellationToken);

							var subitems = (item as IList<DeliveryNoteItemDto>)?.Skip(1).ToList();
							item.SubItems = subitems;
							await AddItemToDocument(item, subitems, cancellationToken: cancellationToken);

							await EditItem(item, Document.Items.FirstOrDefault(f => f.Id.Equals(item.Id)), false, cancellationToken);
						}
					})
					.OnSubmit(_ =>
				{
					DialogService.ShowInfoMessage(Loc.ItemsMustBeAddedFromTable);
				})
				.OnCancel(_ => DialogService.ShowInfoMessage(Loc.ItemWasNotAdded))
				.OnConfirm(async r =>
				{
					// On confirm the main item is added to the document. Everything after the
					// first element becomes its sub-items. A non-list result passes null sub-items
					// and leaves SubItems untouched.
					subitems = (r as List<DeliveryNoteItemDto>)?.Skip(1).ToList();

					if (subitems != null)
					{
						itemIT.SubItems = subitems;
					}

					await AddItemToDocument(itemIT, subitems, cancellationToken: cancellationToken);
				});

			HandleDialogOptions(itemAddedDialog.Options);

			await itemAddedDialog.ShowAsync();
		}
	}

	public async Task ItemAdd(CancellationToken cancellationToken)
	{
		if (SelectedItem != null)
		{
			await ShowAddItem(SelectedItem, false, cancellationToken);
		}
	}

	public override async Task FinaliseDocument()
	{
		// Finds any saved temporary delivery note for this document. The save mode decides which
		// draft finalisation replaces. ReplaceParentOnSave swaps in the parent draft when the
		// tracker knows one. Full passes null, so no draft is replaced. Other modes keep the found
		// draft as is.
		var preExistingDocument = IntegrityCheckPreExists(TransactionType.TemporaryDeliveryNote);

		switch (CommonParameters.TemporaryDocumentSaveMode)
		{
			case TemporaryDocumentSaveMode.ReplaceParentOnSave when preExistingDocument != null:
			{
				var parentTemporarySaveId = TrackerChanger?.Tracker.ParentTemporarySaveId;

				if (parentTemporarySaveId.HasValue)
				{
					preExistingDocument = GetParentInDraft(preExistingDocument, parentTemporarySaveId.Value);
				}
				break;
			}
			case TemporaryDocumentSaveMode.Full:
				preExistingDocument = null;
				break;
		}

		// Stops here when the draft step reports failure. Nothing below runs and no finally
		// cleanup happens.
		if (!await base.FinaliseDocumentWithDraft(preExistingDocument))
		{
			return;
		}

		try
		{
			if (IsAnonymousLegalPersonSelected)
			{
				// An anonymous buyer may not exceed the configured maximum. The total is the sum
				// of each line's Total minus its DiscountAmount. For example, lines of 600 and 500
				// with a 50 discount give 1050. Against a limit of 1000 this blocks finalisation
				// and offers the e-invoice or customer routes.
				if (Document.Items.Sum(f => f.Total - Convert.ToDecimal(f.DiscountAmount)) > CommonParameters.ItemMaxAmountDeliveryNote)
				{
					// Redirect to eracun

					var dialog = DialogService.FromContext()
						.OnLeft(async _ => await HandleSalesInvoiceNavigation(), text: Strings.GoToEInvoices.Capitalize())
						.SetHeader(Strings.ETransferee.CapitalizeFirstLetter())
						.SetBodyText(Strings.CannotExceedSumOfDocument(CommonParameters.ItemMaxAmountDeliveryNote))
						.SetInfoColor()
						.AddButton(Strings.GoToCustomers, ButtonKind.Info)
						.AddCancelButton();

					dialog.Configure(opt =>
					{
						opt.MinWidth = "800px";
						opt.AddConfirmCancelButton();
					});

					var msgDialog = await dialog.ShowAsync();
					var result = await msgDialog.GetReturnValueAsync<ButtonResult>();
					if (result == ButtonResult.Cancel)
					{
						return;
					}

					Navigation.NavigateTo("/SalesCustomer");
					return;
				}
			}

			var sendInvoices = await EInvoicePreValidationCheck();

			if (!sendInvoices)
			{
				return;
			}

			// Every subscriber must succeed in turn. The first failure shows its message, or a
			// generic one, and stops before the document is saved. Later subscribers are not
			// asked.
			var finalizeComponentSubscribers = await OnDocumentFinalizeBeforeSave();
			foreach (var subscriber in finalizeComponentSubscribers)
			{
				var status = await subscriber.OnDocumentFinalizeBeforeContinue(Document);
				if (!status.Success)
				{
					DialogService.ShowInfoMessage(status.Message ?? string.Format(Loc.CountryDocumentValidationProcessDidNotFinishSuccess, nameof(RegisterDeliveryNoteViewModel)));
					return;
				}
			}

			// The document is saved first. Finalisation is then requested by the saved Id, not by
			// the screen copy.
			var update = await DocumentService.Update(CurrentPosDevice.UnitId, Document);

			if (update.Success)
			{
				DocumentDeliveryNoteDto document;

				var result = await Mediator.Send(new FinalizeDocumentDeliveryNoteCommand()
				{
					DocumentId = update.Data.RawData.Id,
					SendToCountryPortalAfterFinalization = true
				});

				try
				{
					// Tracking starts before the status check, so the finally block can stop it
					// even when the check fails and returns.
					StartTrackingDocuments();
					var finalizeStatus = await CheckFinaliseStatus(true);

					if (!finalizeStatus)
					{
						return;
					}

					// Printing happens only when the finalize result says it succeeded. It is
					// passed the replaced draft so a repeated print of the same document can be
					// recognised.
					if (result is { Data: not null } && result.Data.FinalizeSucceeded)
					{
						await IdempotentReportPrint(preExistingDocument);
					}

					// Failed transaction validation shows the server messages, with each '@'
					// turned into a line break. The user may discard the temporary save. Nothing
					// is printed, no drawer opens and the redirect does not happen.
					if (result.Data is { TransactionValidationSucceeded: false })
					{
						var messages = result.Data.Messages.Select(md => $"{md.Message}");

						var dialog = DialogService.FromContext()
							.OnRight(async _ => { await DeleteTemporaryDocumentIfAny(result.Data.Id, true); }, Strings.DiscardTemporarySave)
							.SetHeader(Strings.NotificationTitle)
							.SetBodyText(string.Join(Environment.NewLine, messages).Replace("@","\n"))
							.AddCancelButton();

						dialog.Configure(opt =>
						{
							opt.MinWidth = "800px";
							opt.AddConfirmCancelButton();
						});


						await dialog.ShowAsync();
						return;
					}

					document = result.Data;

					// When printers or fiscal devices are unavailable, the temporary copy of the
					// finalised document is deleted before the error dialog appears. The user is
					// then sent back to the register without a receipt.
					var printAllowed = await AreAllPrintersAndFiscalCassAvailable(document, OnRegister is false);
					if (!printAllowed)
					{
						await DeleteTemporaryDocumentIfAny(document.Id, true);

						var modalOptions = new SDialogOptions();

						modalOptions.OnLeft(async _ => await redirectUser(), text: Strings.Register.ToLower().Capitalize());
						modalOptions.SetHeader(title: Strings.AttentionKeyName);
						modalOptions.SetBodyText(text: Strings.UnableToPrintFiscalize);
						modalOptions.SetErrorColor();
						modalOptions.AddButton(Strings.OkKey, color: ButtonKind.Info, ButtonResult.Submit);

						modalOptions.Configure(o =>
						{
							o.MaxWidth = "800px";
							o.EnterConfirms = true;
						});
						await modalOptions.ShowAsync();
						return;
					}

					var lastCopy = await DocumentService.GetLastDocumentCopy(document.Id);

					await FinalizeTemporarySaveDataTrackers(document.Id, lastCopy.RawData.Id);

					var finalizeOptions = new SDialogOptions();
					finalizeOptions.SetHeader(title: Strings.NotificationTitle);
					finalizeOptions.SetBodyText(text: result.Data.FinalizeMessage);
					finalizeOptions.SetInfoColor();
					finalizeOptions.Configure(opt =>
					{
						opt.MinWidth = "800px";
					});

					var cashDrawerOpened = false;
					// The parameter states a prohibition, so "is false" turns it into permission
					// to open the drawer.
					var openCashDrawerAfterFinalization = await ParameterLoader.IsCashDrawerOpeningAfterDocumentFinalizationProhibited() is false;

					// The stopwatch is restarted after each stage. Every warning then covers only
					// that stage, and anything over 1000 ms is logged.
					var investigateCashDrawerOpenTime = System.Diagnostics.Stopwatch.StartNew();

					if (openCashDrawerAfterFinalization)
					{
						// Uses the HTTP timeout token, so a device that never answers cannot hold
						// finalisation forever.
						var result2 = await GlobalMessageHandler
							.SendAndAwaitResponseAsync<OpenCashDrawerCommand, OpenCashDrawerCommandResponse>(new OpenCashDrawerCommand(), cancellationToken: httpTimeoutTokenSource.Token);
						if (investigateCashDrawerOpenTime.Elapsed.TotalMilliseconds > 1000)
						{
							Logger.LogWarning($"After request OpenCashDrawerCommand elapsed time is {investigateCashDrawerOpenTime.Elapsed.TotalMilliseconds}.");
						}
						investigateCashDrawerOpenTime = Stopwatch.StartNew();

						if (result2.ErrorOccured())
						{
							// Device errors are appended to the finalize message rather than shown
							// separately. The user still gets one dialog.
							finalizeOptions.SetBodyText(text: finalizeOptions.GetBodyText() + " " + result2.Error!.DisplayMessage);
						}

						if (result2.Success)
						{
							if (result2.Data != null && result2.Data.Result == CompletionStatus.Error)
							{
								finalizeOptions.SetBodyText(text: finalizeOptions.GetBodyText() + " " + Strings.ErrorOpeningCashDrawer);
								// When the device reports an error, an unblocking notification is
								// sent without awaiting it. cashDrawerOpened stays false in that
								// case.
								GlobalMessageHandler.SendNotificationAsync(new OpenCashDrawerBlockingRegionNotification(false), Document.FiscalPrinter, CancellationToken.None);
							}
							else
							{
								cashDrawerOpened = true;
							}
						}

						if (investigateCashDrawerOpenTime.Elapsed.TotalMilliseconds > 1000)
						{
							Logger.LogWarning($"After interpreting OpenCashDrawerCommand response and sending blocking file unlock notification if needed elapsed time is {investigateCashDrawerOpenTime.Elapsed.TotalMilliseconds}.");
						}
						investigateCashDrawerOpenTime = Stopwatch.StartNew();
					}
					finalizeOptions.AddButton(Strings.OkKey, color: ButtonKind.Info, ButtonResult.Submit);

					// Only temporary delivery note, sales invoice and reverse invoice types get a
					// delete action in the final dialog.
					if (document.TransactionType == TransactionType.TemporaryDeliveryNote ||
						document.TransactionType == TransactionType.TemporarySalesInvoice ||
						document.TransactionType == TransactionType.TemporaryReversInvoice)
					{
						finalizeOptions.OnLeft(async r =>
						{
							var reason = "Srediti!";
							await DeleteDocument(document.Id, reason);
						}, Loc.QuotesPrintQuote_DeleteDocument);
					}

					finalizeOptions.OnSubmit(async r =>
					{
						await redirectUser();
					});

					var timeElapsedAfterActionsToCompleteFinalization = investigateCashDrawerOpenTime.Elapsed.TotalMilliseconds;

					if (timeElapsedAfterActionsToCompleteFinalization > 1000)
					{
						Logger.LogWarning($"After handling dialog result elapsed time is {timeElapsedAfterActionsToCompleteFinalization}.");
					}

					// After the dialog, the back office is checked using whether the drawer
					// actually opened.
					await ShowMsgDialog(finalizeOptions, async () => await CheckCashDrawerStatusForBackOffice(cashDrawerOpened, document.FiscalPrinter));
				}
				finally
				{
					// Runs even after the early returns above. A result with Id 0 only clears the
					// screen document. A positive Id also removes the temporary copy and the
					// parent draft, then stops tracking the current page URL. A null result.Data
					// matches neither case, so nothing is cleaned.
					switch (result.Data)
					{
						case { Id: 0 }:
							CleanupDocument();
							break;
						case { Id: > 0 }:
							await DeleteIfTemporaryDocument(result.Data);
							await DeleteParentInDraftIfNeeded(preExistingDocument);
							StopTracking($"{Navigation.ToAbsoluteUri(Navigation.Uri).AbsolutePath}{Navigation.ToAbsoluteUri(Navigation.Uri).Query}");
							break;
					}
				}

			}
			else
			{
				HandleUpdateDocumentRawDataResult(update, null, Navigation);
			}
		}
		catch (ShowToTheUserException ex)
		{
			Logger.LogError(ex, "RegisterDeliveryNoteViewModel. FinaliseDocument()");
			DialogService.ShowInfoMessage(ex.Message);
		}
		catch (Exception ex)
		{
			Logger.LogError(ex, "RegisterDeliveryNoteViewModel. FinaliseDocument()");
			DialogService.ShowErrorMessage(Strings.InvoiceCouldNotBeSaved);
		}
	}

	public async Task<RegisterDeliveryNoteItem> ShowAddItem(RegisterDeliveryNoteItem item, bool isForEdit = false, CancellationToken cancellationToken = default)
	{
		var parameters = new SDialogParameters();
		// The quantity entered in the item dialog is capped at 100000.
		parameters.Add("MaxQuantity", 100000);
		var priceEditable = CommonParameters.AllowEditDocumentItemPrice;
		// The price is editable only when the setting allows it and the item is not of type "V".
		// It must also either have no sub-items or run in compound mode 0. A null item passes the
		// sub-item test.
		parameters.Add("IsPriceEditable", priceEditable && item?.Type != "V" && (item == null || !item.SubItems.Any() || CommonParameters.CompoundItemMode == 0));

		if (item != null)
		{
			parameters.Add("Item", item);
		}

		parameters.Add("ItemCheck", (ItemInventoryCheck)CommonParameters.InventoryCheckOnItemAdded);
		parameters.Add("PriceSegments", CodeTableCacheService.PriceSegments);
		parameters.Add("DefaultPriceSegment", CurrentPosDevice.DefaultPriceSegment);
		parameters.Add("AllowItemPriceSelection", CommonParameters.AllowItemPriceSelection);
		Func<RegisterDeliveryNoteItem, RegisterDeliveryNoteItem> onPriceSegmentChanged = changedItem =>
		{
			item.ForcedPriceList = changedItem.ForcedPriceList;
			item.ItemPriceSource = changedItem.ItemPriceSource;
			item.DiscountInAmount = changedItem.DiscountInAmount;
			item.DiscountPercent = changedItem.DiscountPercent;
			item.DiscountPercent2 = changedItem.DiscountPercent2;
			item.DiscountPercent3 = changedItem.DiscountPercent3;
			item.DiscountPercentHead = changedItem.DiscountPercentHead;

			// Fire-and-forget mora biti zato što recalculate ne može u kontekstu otvorenog dialoga (kao što i nema smisla) zvati ga
			TaskHelper.ExecuteTask(RecalculateAllDeliveryNoteItems, RecalculateWrapper);

			return item;
		};
		parameters.Add("OnPriceSegmentChanged", onPriceSegmentChanged);
		parameters.Add("ParameterLoader", ParameterLoader);

		if (Document.LegalPerson != null)
		{
			parameters.Add("LegalPerson", Document.LegalPerson);
		}

		parameters.Add("Currency", Currency);
		parameters.Add("DiscountCount", CommonParameters.DeliveryNoteDiscounts);
		parameters.Add("Discount1Text", string.IsNullOrEmpty(CommonParameters.Discount1Name) ? Loc.GetInvoicesDiscountPercentage1() : CommonParameters.Discount1Name);
		parameters.Add("Discount2Text", string.IsNullOrEmpty(CommonParameters.Discount2Name) ? Loc.GetInvoicesDiscountPercentage2() : CommonParameters.Discount2Name);
		parameters.Add("Discount3Text", string.IsNullOrEmpty(CommonParameters.Discount3Name) ? Loc.GetInvoicesDiscountPercentage3() : CommonParameters.Discount3Name);
		parameters.Add("AccountingBookGroups", CodeTableCacheService.AccountingBookGroups);
		parameters.Add("Analytics", CodeTableCacheService.Analytics);
		parameters.Add("Clerks", CodeTableCacheService.Clerks);
		parameters.Add("CostCenters", CodeTableCacheService.CostCenters);
		parameters.Add("CostUnits", CodeTableCacheService.CostUnits);
		parameters.Add("VATRates", CodeTableCacheService.VatItems.Values.ToList());
		parameters.Add("AllowTaxExempt", CommonParameters.AllowVATTaxExempt);
		parameters.Add("AllowReducedRate1", CommonParameters.AllowVATReducedRate1);
		parameters.Add("AllowReducedRate2", CommonParameters.AllowVATReducedRate2);
		parameters.Add("PriceCalculationWithVAT", Document.CalculateFromVAT);

		ISDialogReference dialog = null;

		dialog = await DialogService.FromComponent<SalesItemEdit, DeliveryNoteItemDto>(parameters)
			.SetEnterActive(priceEditable)
			.OnRight(
				r =>
				{
					// The current dialog is dismissed with Ok before the next add starts. Both
					// follow-ups run detached from the closing dialog, and their completion
					// callbacks ignore errors.
					dialog.Dismiss(ButtonResult.Ok);

					SelectedItem = null;

					TaskHelper.ExecuteTask(
						ct => ItemAdd(ct),
						(_, _) => ItemRender());

					TaskHelper.ExecuteTask(
						_ => Task.WhenAll(SetSerialNumber(item, true), SetBatchNumber(item, true)),
						(_, _) => Task.CompletedTask);
				},
				text: Strings.AddAndNext, color: ButtonKind.Info, visibility: priceEditable && !isForEdit)
			.AddPositiveConfirmButton()
			.SetPositiveButtonColor(ButtonKind.Info)
			.OnLeft(async r =>
			{
				DialogService.HideAll();

				var result = r.GetReturnValue();

				await ItemsSearchEAN.Set(result.ItemId);

				await BarcodeManualTable();
			}, visibility: false)
			.ShowAsync();

		return await dialog.GetReturnValueAsync<RegisterDeliveryNoteItem>();
	}


	public async Task<decimal> GetRetailPriceOfSubItem(string id, CancellationToken cancellationToken = default)
	{
		var getItemResult = await ItemService.GetItemByItemCodeQuery(CommonParameters.UnitId, id, cancellationToken);

		if (getItemResult is { Success: true, Data.RawData.PriceSegments: not null } &&
			getItemResult.Data.RawData.PriceSegments.Any())
		{
			// Returns the price of the first segment matching the device's default segment. It
			// returns 0 when the lookup fails or no segment matches, so 0 also means "not found".
			foreach (var p in getItemResult.Data.RawData.PriceSegments.Where(p => p.ItemPriceSegment.Equals(CurrentPosDevice.DefaultPriceSegment)))
			{
				return p.Price;
			}
		}

		return 0;
	}

	#endregion Methods
#endif
}

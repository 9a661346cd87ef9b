/*
 * Issues, saves, synchronises, lists and opens delivery notes for editing in the register view
 * model, sending every backend operation as a command or query through Mediator. Finishing and
 * saving share one path: the current document is confirmed or saved, the editing lock is
 * completed, a background synchronisation is triggered, and a fresh document is initialised before
 * navigating back to the ready-to-create state. Editing an issued note first takes a backend
 * editing lock with SetDeliveryNoteEditingCommand, then keeps it alive with a periodic resend
 * task. The active lock, the resend cancellation source and the resend task are shared state that
 * Start, Complete and Release change only while holding DeliveryNoteEditingLockLifecycleSemaphore.
 */
namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

using AutoMapper;

using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.Shop.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.POS;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Logger;
using miteRen.Presentation.Client.Helpers;

using Telerik.Blazor.Components;

using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>
    , IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{

    public override RegisterDeliveryNoteItem GetLastDocumentItem()
    {
        // Maps the last item to a new RegisterDeliveryNoteItem; with an empty item list,
        // LastOrDefault passes null to the mapper.
        return Mapper.Map<RegisterDeliveryNoteItem>(Document.Items.LastOrDefault());
    }

    public override RegisterDeliveryNoteItem GetFirstDocumentItem()
    {
        // Same as GetLastDocumentItem but for the first item; an empty list again passes null to
        // the mapper.
        return Mapper.Map<RegisterDeliveryNoteItem>(Document.Items.FirstOrDefault());
    }

    /// <summary>
    /// Izdaja trenutno dobavnico
    /// </summary>
    /// <returns></returns>
    public async Task FinishDeliveryNote()
    {
        // Notify the customer display that finishing has started.
        var customerDisplayCompleted = false;
        // Raises Finishing before anything can fail, so the finally block can always pair it with
        // either Completed or FinishingEnded.
        CustomerDisplayDeliveryNoteFinishing?.Invoke();

        // There is no catch here, so an empty-document InvoiceException or a UserFriendlyException
        // from ConfirmCurrentDeliveryNote reaches the caller after the finally block runs.
        try
        {
            // Potrdi temporary dobavnico
            DeliveryNoteDto? confirmedDeliveryNote = await ConfirmCurrentDeliveryNote();

            if (confirmedDeliveryNote != null)
            {
                // Completes the lock instead of releasing it: the resend loop stops and the local
                // lock is cleared, but no Editing = false command is sent for a note that has just
                // been issued.
                await CompleteDeliveryNoteEditingLock();
                CustomerDisplayDeliveryNoteCompleted?.Invoke(confirmedDeliveryNote);
                // Once Completed has been raised, the finally block no longer raises
                // FinishingEnded, even if a later step throws.
                customerDisplayCompleted = true;

                IsSynchronized = false; // Mark that synchronization is needed

                // Sinhroniziraj dobavnico
                SyncDeliveryNotes(async () =>
                {
                    // Runs only when the wrapper reports the synchronisation finished, which can
                    // be after this method has already returned and a new document is shown.
                    IsSynchronized = true;

                    // Refresh last delivery note
                    if (RegisterLastDeliveryNoteFinishedInfo != null)
                    {
                        await RegisterLastDeliveryNoteFinishedInfo.Refresh();
                    }

                    // Update Document with synchronized data
                    GetLocalDeliveryNoteQuery query = new GetLocalDeliveryNoteQuery()
                    {
                        Guid = confirmedDeliveryNote.Id
                    };

                    // Reloads the confirmed note by its Id from local storage so
                    // LastFinishedDocument reflects the synchronised data; if the query fails, the
                    // reference set below is kept.
                    Result<DeliveryNoteDto> result = await Mediator.Send(query);

                    if (result != null && result.Succeeded && result.Data != null)
                    {
                        // Map to Register*Dto and update Document
                        LastFinishedDocument = Mapper.Map<RegisterDeliveryNote>(result.Data);
                    }
                });

                // Set LastFinishedDocument to the Document before initialization
                LastFinishedDocument = Document;

                // Initialize with the new DTO for the next document
                await InitializeNewDocument(true, null, true, false, true);

                // Delete the temporary draft after successful finish
                await (RegisterDraftDocuments?.DeleteDraft(LastFinishedDocument) ?? Task.CompletedTask);

                // Set the newly created document as the last finished one
                await SetLastFinishedDeliveryNote(LastFinishedDocument, true);

                // Navigate to the ready-to-create delivery note state
                await GoToState(RegisterInvoiceState.ReadyToCreateDeliveryNote, true);
                await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
                // Points the header at the newly initialised document so it no longer shows the
                // issued one.
                HeaderViewModel.SetDocument(Document);
                await (RegisterHeader?.Refresh() ?? Task.CompletedTask);
            }
            else
            {
                // Dobavnica is null
                await DialogService.ShowMessageBox(
                CommonLoc.GetCommonTextError(),
                Loc.GetDeliveryNotesErrorFinish());
            }
        }
        finally
        {
            // Covers both a thrown exception and the path where no note came back, so the customer
            // display is never left in the finishing state.
            if (!customerDisplayCompleted)
            {
                CustomerDisplayDeliveryNoteFinishingEnded?.Invoke();
            }
        }
    }

    /// <summary>
    /// Potrdi temporary dobavnico, ki smo jo izdali
    /// </summary>
    /// <returns></returns>
    public async Task<DeliveryNoteDto?> ConfirmCurrentDeliveryNote()
    {
        // Validate - don't allow confirmation of empty delivery note
        if (!Document.Items.Any())
        {
            // Thrown outside the try block, so it reaches the caller as an InvoiceException and is
            // not rewrapped.
            throw new InvoiceException(Loc.GetExceptionDeliveryNoteEmpty());
        }

        try
        {
            // Izdaj dobavnico
            FinishDeliveryNoteCommand finishDeliveryNoteCommand = new()
            {
                Id = Document.Id,
                CompoundMode = CommonParameters.CompoundItemMode
            };

            var result = await Mediator.Send(finishDeliveryNoteCommand);

            // A null result, a failed result and a successful result without data all count as
            // failure; ErrorLines, when present, is used as both exception texts.
            if (result == null || !result.Succeeded || result.Data == null)
            {
                throw new UserFriendlyException(
                    result?.ErrorLines ?? Loc.GetExceptionErrorSavingDeliveryNote(),
                    result?.ErrorLines ?? "");
            }

            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);

            return result.Data;
        }
        catch (Exception ex)
        {
            // Every exception from the try block, including the UserFriendlyException thrown just
            // above, is rewrapped here with its message and a technical prefix.
            throw new UserFriendlyException(ex.Message, "Napaka pri potrditvi dobavnice (temp) \n" + ex.Message);
        }
    }

    /// <summary>
    /// Shrani dobavnico
    /// </summary>
    /// <returns></returns>
    public async Task SaveDeliveryNote()
    {
        var customerDisplayCompleted = false;
        // Uses the same customer display pairing as FinishDeliveryNote: Completed on success,
        // otherwise FinishingEnded from the finally block.
        CustomerDisplayDeliveryNoteFinishing?.Invoke();

        try
        {
            // Save current dobavnica
            DeliveryNoteDto? confirmedDeliveryNote = await SaveCurrentDeliveryNote();

            if (confirmedDeliveryNote != null)
            {
                // The saved note stays temporary, but the editing session ends here the same way
                // it does after issuing.
                await CompleteDeliveryNoteEditingLock();
                CustomerDisplayDeliveryNoteCompleted?.Invoke(confirmedDeliveryNote);
                customerDisplayCompleted = true;

                IsSynchronized = false; // Mark that synchronization is needed

                // Sinhroniziraj dobavnico
                SyncDeliveryNotes(async () =>
                {
                    IsSynchronized = true;

                    // Refresh last delivery note
                    if (RegisterLastDeliveryNoteFinishedInfo != null)
                    {
                        await RegisterLastDeliveryNoteFinishedInfo.Refresh();
                    }
                });

                // Set LastFinishedDocument to the Document before initialization
                LastFinishedDocument = Document;

                // Initialize with the new DTO for the next document
                await InitializeNewDocument(true, null, true, false, true);

                // Set the newly created document as the last finished one
                await SetLastFinishedDeliveryNote(LastFinishedDocument, true);

                // Navigate to the ready-to-create delivery note state
                await GoToState(RegisterInvoiceState.ReadyToCreateDeliveryNote, true);
                await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
                HeaderViewModel.SetDocument(Document);
                await (RegisterHeader?.Refresh() ?? Task.CompletedTask);
            }
        }
        catch (UserFriendlyException ex)
        {
            // Prefers the exception's user message and falls back to the generic localised save
            // error when it is blank.
            string message = string.IsNullOrWhiteSpace(ex.UserMessage)
                ? Loc.GetDeliveryNotesErrorSave()
                : ex.UserMessage;

            await DialogService.ShowMessageBox(
                CommonLoc.GetCommonTextError(),
                message);
        }
        catch
        {
            // Any other exception, including a failure in the steps after saving, is shown with
            // the generic save message and is not rethrown.
            await DialogService.ShowMessageBox(
                CommonLoc.GetCommonTextError(),
                Loc.GetDeliveryNotesErrorSave());
        }
        finally
        {
            if (!customerDisplayCompleted)
            {
                CustomerDisplayDeliveryNoteFinishingEnded?.Invoke();
            }
        }
    }

    /// <summary>
    /// Save current delivery note without confirmation (stays in temporary state)
    /// </summary>
    /// <returns>Saved delivery note DTO</returns>
    public async Task<DeliveryNoteDto?> SaveCurrentDeliveryNote()
    {
        // Validate - don't allow saving of empty delivery note
        if (!Document.Items.Any())
        {
            // The empty check runs before the try block, so the caller's generic catch handles it.
            throw new InvoiceException(Loc.GetExceptionDeliveryNoteEmpty());
        }

        try
        {
            // Save dobavnico
            SaveDeliveryNoteCommand saveDeliveryNoteCommand = new()
            {
                DeliveryNoteId = Document.Id,
                BackendDeliveryNoteNumber = Document.DeliveryNoteBackendNumber,
                DeliveryNoteYear = Document.Year,
                CompoundMode = CommonParameters.CompoundItemMode
            };

            var result = await Mediator.Send(saveDeliveryNoteCommand);

            if (result == null || !result.Succeeded || result.Data == null)
            {
                throw new UserFriendlyException(
                    result?.ErrorLines ?? Loc.GetExceptionErrorSavingDeliveryNote(),
                    result?.ErrorLines ?? Loc.GetDeliveryNotesErrorSave());
            }

            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);

            return result.Data;
        }
        catch (UserFriendlyException)
        {
            // Rethrown unchanged so the UserMessage built above reaches SaveDeliveryNote intact.
            throw;
        }
        catch (Exception ex)
        {
            // Other failures are wrapped with the localised save error as the second argument,
            // which SaveDeliveryNote can show.
            throw new UserFriendlyException(ex.Message, Loc.GetDeliveryNotesErrorSave());
        }
    }

    /// <summary>
    /// Sinhronizira neobdelane dobavnice
    /// </summary>
    public void SyncDeliveryNotes(Func<Task> afterSync)
    {
        // While a synchronisation is running, the method only sets Repeat and returns; the
        // afterSync passed by this call is not registered.
        if (SynchronizationWrapper.IsRunning)
        {
            SynchronizationWrapper.Repeat = true;
            return;
        }

        // Replaces any earlier handler, so only the most recently registered callback runs; the
        // result and exception arguments are ignored.
        SynchronizationWrapper.OnFinished = (ret, exc) =>
        {
            afterSync?.Invoke();
        };

        TaskHelper.ExecuteTask(async (token) =>
        {
            await Mediator.Send(new SynchronizationDeliveryNoteTriggerCommand());

            // The returned string is the task's result value passed to the wrapper.
            return "Synchronize_Delivery_Notes_Completed";
        }, SynchronizationWrapper);
    }

    public async Task<int> GetUnsynchronizedDeliveryNotesCount()
    {
        // Counts the notes returned by the temporary delivery note query.
        GetTempDeliveryNotesQuery query = new GetTempDeliveryNotesQuery();

        Result<IEnumerable<DeliveryNoteDto>?> result = await Mediator.Send(query);

        if (result != null && result.Succeeded && result.Data != null)
        {
            return result.Data.Count();
        }

        // A failed or empty query also yields 0, so 0 does not tell "none pending" apart from
        // "query failed".
        return 0;
    }

    public async Task<DeliveryNoteListModel?> GetPagedDeliveryNotes(string? searchQuery, int take, int skip, bool unsynchronized = false)
    {
        _ = CurrentPosDevice;

        // Take and Skip page the result; for example, take 20 and skip 40 request the third page
        // of 20 notes.
        var query = new GetPagedDeliveryNotesQuery()
        {
            Take = take,
            Skip = skip,
            SearchQuery = searchQuery,
            LoadUnsynchronized = unsynchronized,
            AccountingBookGroup = SelectedAccountingBookGroup ?? string.Empty
        };

        var result = await Mediator.Send(query);

        if (result != null && result.Succeeded && result.Data != null)
        {
            return result.Data;
        }

        // Callers receive null on any failure, not an empty list.
        return null;
    }

    public async Task RefreshRegisterState(RegisterDeliveryNoteItem Item)
    {
        // Set first because RefreshDeliveryNoteHeader builds the header view model from
        // CompoundItem.
        CompoundItem = Item;

        await RefreshDeliveryNoteHeader();

        if (RegisterHeader != null)
        {
            await RegisterHeader.Refresh();
        }

        // Called after the header is rebuilt so the button text reflects the new compound item.
        IssueDeliveryNoteButton?.RefreshButtonText();

        GetDocumentItems();

        await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
    }

    private async Task RefreshDeliveryNoteHeader()
    {
        // Rebuilds the header view model on every call instead of updating it, so any state held
        // by the previous instance is dropped.
        HeaderViewModel = new RegisterHeaderDeliveryNoteViewModel(Loc, Document, CompoundItem, PosContext, Mediator)
        {
            CashierName = LoginService?.CurrentCashier?.Name ?? string.Empty
        };

        if (RegisterHeader != null)
        {
            await RegisterHeader.Refresh();
        }
    }

    public async Task GoToIssuedCompoundState(RegisterDeliveryNoteItem Item)
    {
        // The item is passed to the target state under the key "Item".
        var data = new Dictionary<string, dynamic?> { { "Item", Item } };
        await GoToState(RegisterInvoiceState.IssuedDeliveryNotesCompound, true, data);
    }

    /// <summary>
    /// Spremeni trenutno prikazanico
    /// </summary>
    /// <param name="deliveryNote"></param>
    /// <returns></returns>
    public async Task ChangeDeliveryNote(DeliveryNoteDto? deliveryNote)
    {
        if (deliveryNote == null)
        {
            // A null note clears the register to an empty document instead of throwing.
            Document = new();
        }
        else
        {
            await InitializeFromDto(deliveryNote);
        }

        // When the cashier is not in the cached map, the header keeps the cashier name it already
        // had.
        if (CodeTableCacheService.CashiersMap.TryGetValue(Document.CashierId, out CashierDto? cashier))
        {
            HeaderViewModel.CashierName = cashier?.Name ?? string.Empty;
        }

        HeaderViewModel.SetDocument(Document);

        if (RegisterHeader != null)
        {
            await RegisterHeader.Refresh();
        }

        // The draft store is updated last, after the header shows the new document.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    /// <summary>
    /// Inicializira dobavnico za urejanje
    /// </summary>
    /// <param name="deliveryNote"></param>
    /// <param name="openDeliveryNote"></param>
    /// <returns></returns>
    public async Task<bool> InitializeDeliveryNoteEdit(DeliveryNoteDto deliveryNote, bool openDeliveryNote = true)
    {
        // Releases any lock held from an earlier session first, so at most one note is locked and
        // resent at a time.
        await ReleaseDeliveryNoteEditingLock();

        SetDeliveryNoteEditingCommand command = new SetDeliveryNoteEditingCommand()
        {
            BackendId = deliveryNote.DeliveryNoteBackendNumber,
            Year = deliveryNote.Year,
            Editing = true,
            Force = async (message) => await DialogService.ShowConfirmCancelMessageBox(
                CommonLoc.GetCommonTextError(),
                message + " " + Loc.GetDeliveryNotesIssuedMarkAsEdit()) ?? false
        };

        var result = await Mediator.Send(command);

        // Data is true only when the backend granted the editing flag; otherwise the method skips
        // everything and returns false.
        if (result != null && result.Succeeded && result.Data)
        {
            // Records the lock and starts the resend loop before any further work, so the flag
            // stays alive while details are loaded.
            await StartDeliveryNoteEditingLock(deliveryNote.DeliveryNoteBackendNumber, deliveryNote.Year);

            var deliveryNoteDetailsResult = await Mediator.Send(new GetDeliveryNoteQuery
            {
                DocumentNumber = deliveryNote.DeliveryNoteBackendNumber,
                DocumentYear = deliveryNote.Year,
                AccountingBookGroup = SelectedAccountingBookGroup ?? string.Empty
            });

            if (deliveryNoteDetailsResult != null && deliveryNoteDetailsResult.Succeeded && deliveryNoteDetailsResult.Data != null)
            {
                // Uses the full backend details when available, otherwise continues with the DTO
                // that was passed in.
                deliveryNote = deliveryNoteDetailsResult.Data;
            }

            // Delete existing draft only if current document is empty (no items)
            await DeleteExistingDraftDeliveryNotes(Document != null && !Document.Items.Any());

            // Initialize the new document from the DTO
            await InitializeNewDeliveryNoteHeader(deliveryNote, false);
            HeaderViewModel.SetDocument(Mapper.Map<RegisterDeliveryNote>(deliveryNote));
            await InitializeFromDto(deliveryNote);

            NewDeliveryNoteCommand newDeliveryNoteCommand = new()
            {
                DeliveryNote = deliveryNote
            };

            // Creates the local working copy of the note; on failure the lock is released and the
            // error lines are shown.
            var newInvoice = await Mediator.Send(newDeliveryNoteCommand);

            if (newInvoice != null && newInvoice.Succeeded)
            {
                if (openDeliveryNote)
                {
                    // The legal person is kept across the remap because the mapped result would
                    // otherwise replace it.
                    var lp = Document.LegalPerson;

                    Document = Mapper.Map<RegisterDeliveryNote>(newInvoice.Data);
                    Document.LegalPerson = lp;

                    if (RegisterHeader != null)
                    {
                        await RegisterHeader.Refresh();
                    }

                    if (LegalPersonSearch != null)
                    {
                        await LegalPersonSearch.SetPartner(Document.ToLegalPersonDto(), false, true);
                    }

                    // An empty shop Id or "0" means no shop, so the autocomplete is left as it is.
                    if (ShopAutoComplete != null && Document.Shop != null && !string.IsNullOrEmpty(Document.Shop.Id) && !(Document.Shop.Id.Equals("0")))
                    {
                        await ShopAutoComplete.SetByObject(Document.Shop);
                    }

                    // Refresh the delivery note header
                    if (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState != null && RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.DeliveryNoteHead != null)
                    {
                        await RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.DeliveryNoteHead.Refresh();
                    }

                    // Returns whatever GoToState returns when the register is not yet in the
                    // compound edit state.
                    if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.ReadyToCreateDeliveryNoteCompound)
                    {
                        // Go to the compound delivery note edit state
                        return await GoToState(RegisterInvoiceState.ReadyToCreateDeliveryNoteCompound, true);
                    }
                }
                else
                {
                    // When the note is not opened, the lock taken above is not needed and is
                    // released before returning true.
                    await ReleaseDeliveryNoteEditingLock();
                    return true;
                }
            }
            else
            {
                // Error saving
                await ReleaseDeliveryNoteEditingLock();
                await DialogService.ShowMessageBox(
                    CommonLoc.GetCommonTextError(),
                    new MarkupString(Loc.GetExceptionErrorSavingDeliveryNote() + " <br /> " + newInvoice?.ErrorLines));
            }
        }

        return false;
    }

    async Task StartDeliveryNoteEditingLock(string backendId, int year)
    {
        // Serialises lock changes with Complete and Release, so a start cannot interleave with a
        // stop.
        await DeliveryNoteEditingLockLifecycleSemaphore.WaitAsync();

        try
        {
            // The lock is recorded even when resending is disabled, so Release can still clear it
            // on the backend.
            ActiveDeliveryNoteEditingLock = new DeliveryNoteEditingLock(backendId, year);

            var resendInterval = CommonParameters.DeliveryNoteEditingLockResendInterval;
            // A zero or negative interval, or a blank backend Id, disables the resend loop.
            if (resendInterval <= 0 || string.IsNullOrWhiteSpace(backendId))
            {
                return;
            }

            var cancellation = new CancellationTokenSource();
            DeliveryNoteEditingLockResendCancellation = cancellation;
            // The task is stored without being awaited; StopDeliveryNoteEditingLockResend later
            // cancels and awaits it.
            DeliveryNoteEditingLockResendTask = ResendDeliveryNoteEditingLock(
                backendId,
                year,
                resendInterval,
                cancellation);
        }
        finally
        {
            DeliveryNoteEditingLockLifecycleSemaphore.Release();
        }
    }

    async Task ResendDeliveryNoteEditingLock(
        string backendId,
        int year,
        int resendInterval,
        CancellationTokenSource cancellation)
    {
        // The first tick comes after one full interval; for example, 30000 resends the flag every
        // 30 seconds after the lock is taken.
        using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(resendInterval));
        // The loop takes ownership of the cancellation source and disposes it when it ends, so
        // Stop only needs to cancel it.
        using var cancellationSource = cancellation;

        try
        {
            while (await timer.WaitForNextTickAsync(cancellationSource.Token))
            {
                try
                {
                    var result = await Mediator.Send(new SetDeliveryNoteEditingCommand
                    {
                        BackendId = backendId,
                        Year = year,
                        Editing = true
                    }, cancellationSource.Token);

                    // A failed resend is logged and the loop keeps running, so one backend error
                    // does not end the lock renewal.
                    if (result == null || !result.Succeeded || !result.Data)
                    {
                        Logger.AddToLog(
                            "Delivery note editing lock",
                            result?.ErrorLines ?? "Unable to resend the editing lock.",
                            LogType.Error);
                    }
                }
                catch (OperationCanceledException) when (cancellationSource.IsCancellationRequested)
                {
                    // Cancellation during a send ends the loop quietly; the filter lets
                    // cancellations not caused by this source fall through to the general catch.
                    break;
                }
                catch (Exception ex)
                {
                    Logger.AddToLog("Delivery note editing lock", ex.Message, LogType.Error);
                }
            }
        }
        catch (OperationCanceledException) when (cancellationSource.IsCancellationRequested)
        {
        }
    }

    async Task StopDeliveryNoteEditingLockResend()
    {
        // Exchange takes the source and clears the field in one step, so only one caller cancels
        // it.
        Interlocked.Exchange(ref DeliveryNoteEditingLockResendCancellation, null)?.Cancel();

        var resendTask = Interlocked.Exchange(ref DeliveryNoteEditingLockResendTask, null);
        if (resendTask != null)
        {
            try
            {
                // Waiting here ensures no resend command is still in flight when the caller goes
                // on to clear or release the lock.
                await resendTask;
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    async Task CompleteDeliveryNoteEditingLock()
    {
        await DeliveryNoteEditingLockLifecycleSemaphore.WaitAsync();

        try
        {
            await StopDeliveryNoteEditingLockResend();
            // Clears the lock without sending Editing = false, unlike
            // ReleaseDeliveryNoteEditingLock.
            ActiveDeliveryNoteEditingLock = null;
        }
        finally
        {
            DeliveryNoteEditingLockLifecycleSemaphore.Release();
        }
    }

    bool IsActiveDeliveryNoteEditingLock(string backendId, int year)
    {
        var activeLock = ActiveDeliveryNoteEditingLock;
        // A null lock never matches; otherwise the year must be equal and the backend Id must
        // match by ordinal comparison, so "A1" and "a1" do not match.
        return activeLock is
        {
            Year: var activeLockYear,
            BackendId: var activeLockBackendId
        }
        && activeLockYear == year
            && string.Equals(
                activeLockBackendId,
                backendId,
                StringComparison.Ordinal);
    }

    public async Task ReleaseDeliveryNoteEditingLock()
    {
        await DeliveryNoteEditingLockLifecycleSemaphore.WaitAsync();

        try
        {
            // The resend loop is stopped first so that no Editing = true resend can reach the
            // backend after the release below.
            await StopDeliveryNoteEditingLockResend();
            var activeLock = ActiveDeliveryNoteEditingLock;
            // Cleared before the backend call, so a failed release still leaves no active lock
            // locally.
            ActiveDeliveryNoteEditingLock = null;

            if (activeLock == null)
            {
                // With no active lock, no release command is sent, so calling this repeatedly is
                // harmless.
                return;
            }

            try
            {
                var result = await Mediator.Send(new SetDeliveryNoteEditingCommand
                {
                    BackendId = activeLock.BackendId,
                    Year = activeLock.Year,
                    Editing = false
                });

                // Failures are only logged; callers are never told the backend flag may still be
                // set.
                if (result == null || !result.Succeeded || !result.Data)
                {
                    Logger.AddToLog(
                        "Delivery note editing lock",
                        result?.ErrorLines ?? "Unable to release the editing lock.",
                        LogType.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.AddToLog("Delivery note editing lock", ex.Message, LogType.Error);
            }
        }
        finally
        {
            DeliveryNoteEditingLockLifecycleSemaphore.Release();
        }
    }

    public override void Dispose()
    {
        // Release the editing lock without waiting for it.
        _ = ReleaseDeliveryNoteEditingLock();

        base.Dispose();
    }

    public override bool HasItems()
    {
        // Uses Count rather than Any, and is true as soon as the item list holds at least one
        // entry.
        return Document.Items.Count != 0;
    }
}

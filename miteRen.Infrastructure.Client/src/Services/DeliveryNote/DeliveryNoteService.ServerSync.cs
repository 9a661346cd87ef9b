/*
 * Sends locally stored delivery notes to the server through MediatR commands and writes the
 * server's answer back into the local database. FullySync sends one note and asks for a number.
 * For each note the server returns, it creates or refreshes the customer row in LegalPersons,
 * releases the server-side editing flag, copies the server's values onto the local note, marks it
 * synchronized and saves everything once at the end. PrintCopySync sends only print-copy data and
 * marks the note synchronized on success. SetDeliveryNoteEditing relays an editing-flag change and
 * may retry once with a Force value, while UpdateDeliveryNoteEntity copies DTO fields onto an
 * entity.
 */
using AutoMapper;
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote; using miteRen.Common.Models; using miteRen.Core.Application.Client.Features.DeliveryNote.Commands; using miteRen.Core.Application.Client.Features.DeliveryNote.Queries; using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands; using miteRen.Core.Application.Client.Features.DeliveryNote.Services; using miteRen.Core.Domain.Client.Entities; using miteRen.Core.Domain.Client.Entities.DeliveryNote; using Microsoft.EntityFrameworkCore; using miteRen.Common.Enumerations; using miteRen.Infrastructure.Client.Persistence.App;
using DeliveryNoteEntity = miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote;
using SetDeliveryNoteEditingCommand = miteRen.Core.Application.Client.Features.DeliveryNote.Commands.SetDeliveryNoteEditingCommand;
namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
    /// <summary>
    /// Completes a full sync of one local note; if the response data is null, nothing local changes
    /// and the note keeps its current synchronization status.
    /// </summary>
    private async Task FullySync(DeliveryNoteDto unsynchronizedDeliveryNote, CancellationToken cancellationToken = default)
    {
        // The request carries a one-element list, and RequestDeliveryNoteNumber asks the server to
        // assign a number to the note.
        SetDeliveryNoteCommand command = new() { DeliveryNotes = [unsynchronizedDeliveryNote], RequestDeliveryNoteNumber = true };
        // Data is an async stream, and it is enumerated once in the loop below.
        IAsyncEnumerable<DeliveryNoteDto> response = (await Mediator.Send(command, cancellationToken)).Data;

        if (response != null)
        {
            // One context serves the whole response, so every customer, note and advance change is
            // committed together by the single save after the loop.
            await using var client = await DbFactory.CreateDbContextAsync(cancellationToken);
            if (client != null)
            {
                await foreach (var deliveryNote in response)
                {
                    // For CustomerTempId 1 or 3 a customer row is only inserted, never refreshed:
                    // if a row with that CustomerId already exists, it is left as it is.
                    if (deliveryNote.CustomerTempId == 1 || deliveryNote.CustomerTempId == 3)
                    {
                        // Any runs against the database and not against rows added to this context
                        // earlier in the same loop.
                        if (!client.LegalPersons.Any(f => f.Id.Equals(deliveryNote.CustomerId)))
                        {
                            client.LegalPersons.Add(new()
                            {
                                Id = deliveryNote.CustomerId,
                                Name = deliveryNote.CustomerName,
                                Address = deliveryNote.CustomerAddress,
                                StreetNumber = deliveryNote.CustomerStreetNumber,
                                PostCode = deliveryNote.CustomerPost,
                                City = deliveryNote.CustomerCity,
                                CountryCode = deliveryNote.CustomerCountry,
                                VatNumber = deliveryNote.CustomerVAT,
                                RegistrationNumber = deliveryNote.CustomerRegistrationNumber,
                                VATLiability = deliveryNote.CustomerVATLiability,
                                EMail = deliveryNote.CustomerEMail,
                                IBANNumber = deliveryNote.CustomerIBANNumber,
                                IdentificationNumber = deliveryNote.CustomerIdentificationNumber,
                                PhoneNumber = deliveryNote.CustomerPhoneNumber,
                                GSM = deliveryNote.CustomerGSM,
                                Discount = deliveryNote.DiscountPercent.GetValueOrDefault()
                            });
                        }
                    }
                    else if (deliveryNote.SaveToCodeTable && deliveryNote.CustomerTempId == 2)
                    {
                        // When SaveToCodeTable is set and CustomerTempId is 2, an existing
                        // customer row is overwritten with the note's customer data. A missing row
                        // is not created, and VATLiability is left unchanged, unlike in the insert
                        // above.
                        var legalPerson = await client.LegalPersons.Where(f => f.Id.Equals(deliveryNote.CustomerId)).FirstOrDefaultAsync(cancellationToken);
                        if (legalPerson != null)
                        {
                            legalPerson.Address = deliveryNote.CustomerAddress;
                            legalPerson.StreetNumber = deliveryNote.CustomerStreetNumber;
                            legalPerson.VatNumber = deliveryNote.CustomerVAT;
                            legalPerson.RegistrationNumber = deliveryNote.CustomerRegistrationNumber;
                            legalPerson.City = deliveryNote.CustomerCity;
                            legalPerson.CountryCode = deliveryNote.CustomerCountry;
                            legalPerson.Name = deliveryNote.CustomerName;
                            legalPerson.PostCode = deliveryNote.CustomerPost;
                            legalPerson.IBANNumber = deliveryNote.CustomerIBANNumber;
                            legalPerson.IdentificationNumber = deliveryNote.CustomerIdentificationNumber;
                            legalPerson.GSM = deliveryNote.CustomerGSM;
                            legalPerson.PhoneNumber = deliveryNote.CustomerPhoneNumber;
                            legalPerson.EMail = deliveryNote.CustomerEMail;
                            legalPerson.Discount = deliveryNote.DiscountPercent.GetValueOrDefault();
                            client.LegalPersons.Update(legalPerson);
                        }
                    }
                    else if (deliveryNote.SaveToCodeTable)
                    {
                        // This branch covers every other CustomerTempId with SaveToCodeTable set
                        // and applies the same field updates as the branch for value 2.
                        var legalPerson = await client.LegalPersons.Where(f => f.Id.Equals(deliveryNote.CustomerId)).FirstOrDefaultAsync(cancellationToken);
                        if (legalPerson != null)
                        {
                            legalPerson.Address = deliveryNote.CustomerAddress;
                            legalPerson.StreetNumber = deliveryNote.CustomerStreetNumber;
                            legalPerson.VatNumber = deliveryNote.CustomerVAT;
                            legalPerson.RegistrationNumber = deliveryNote.CustomerRegistrationNumber;
                            legalPerson.City = deliveryNote.CustomerCity;
                            legalPerson.CountryCode = deliveryNote.CustomerCountry;
                            legalPerson.Name = deliveryNote.CustomerName;
                            legalPerson.PostCode = deliveryNote.CustomerPost;
                            legalPerson.IBANNumber = deliveryNote.CustomerIBANNumber;
                            legalPerson.IdentificationNumber = deliveryNote.CustomerIdentificationNumber;
                            legalPerson.GSM = deliveryNote.CustomerGSM;
                            legalPerson.PhoneNumber = deliveryNote.CustomerPhoneNumber;
                            legalPerson.EMail = deliveryNote.CustomerEMail;
                            legalPerson.Discount = deliveryNote.DiscountPercent.GetValueOrDefault();
                            client.LegalPersons.Update(legalPerson);
                        }
                    }
                    // The returned note is matched to the local one by Id; when no local row
                    // matches, only the customer handling above takes effect.
                    var deliveryNoteEntity = await client.DeliveryNotes.Where(f => f.Id.Equals(deliveryNote.Id)).FirstOrDefaultAsync(cancellationToken);
                    if (deliveryNoteEntity != null)
                    {
                        // A non-empty backend number means the note already existed on the server,
                        // so its editing flag is cleared using the old backend number and year
                        // before the number below is replaced.
                        if (!string.IsNullOrEmpty(deliveryNoteEntity.DeliveryNoteBackendNumber))
                        {
                            SetDeliveryNoteEditingCommand setDeliveryNoteEditingCommand = new()
                            {
                                BackendId = deliveryNoteEntity.DeliveryNoteBackendNumber,
                                Year = deliveryNoteEntity.Year,
                                Editing = false
                            };

                            // The result of this call is not checked, so a failed release does not
                            // stop the local update.
                            await Mediator.Send(setDeliveryNoteEditingCommand, cancellationToken);
                        }

                        deliveryNoteEntity.PaymentInDays = deliveryNote.PaymentInDays;
                        // The backend number is replaced with the server's value, which may be
                        // newly assigned because the request asked for a number.
                        deliveryNoteEntity.DeliveryNoteBackendNumber = deliveryNote.DeliveryNoteBackendNumber;
                        deliveryNoteEntity.SynchronizationStatus = SynchronizationStatus.Synchronized;

                        // The tracked advances of this note are reset to NoChange so that they are
                        // not treated as pending, and the reset is saved with the rest at the end.
                        foreach (var deliveryNoteAdvance in client.DeliveryNoteAdvances.Where(f => f.DeliveryNoteId.Equals(deliveryNoteEntity.Id)))
                            deliveryNoteAdvance.ChangeStatus = ChangeStatus.NoChange;
                    }
                }
                // Because this is the only save, an exception or cancellation earlier in the loop
                // leaves the database untouched.
                await client.SaveChangesAsync(cancellationToken);
            }
        }
    }

    /// <summary>
    /// Syncs only the print-copy data: the note is mapped to DeliveryNoteUpdatePrintCopyDto, and no
    /// customer or number handling takes place.
    /// </summary>
    private async Task PrintCopySync(DeliveryNoteDto unsynchronizedDeliveryNote, CancellationToken cancellationToken = default)
    {
        SetPrintCopyDeliveryNotesCommand command = new()
        {
            DeliveryNotes = new()
            {
                Mapper.Map<DeliveryNoteUpdatePrintCopyDto>(unsynchronizedDeliveryNote)
            }
        };

        var response = await Mediator.Send(command, cancellationToken);
        IAsyncEnumerable<DeliveryNoteUpdatePrintCopyDto> deliveryNotes = response.Data;

        if (deliveryNotes != null)
        {
            await foreach (var deliveryNote in deliveryNotes)
            {
                // Succeeded is the overall flag of the response and is the same for every returned
                // item. Each item is only a trigger, because the update below always targets the
                // id of the note that was sent.
                if (response.Succeeded)
                {
                    // Each returned item opens its own context, which is disposed at the end of
                    // the iteration, so each marking is saved separately.
                    using var client = await DbFactory.CreateDbContextAsync(cancellationToken);
                    var deliveryNoteEntity = client.DeliveryNotes.Where(f => f.Id.Equals(unsynchronizedDeliveryNote.Id)).FirstOrDefault();
                    if (deliveryNoteEntity != null)
                    {
                        deliveryNoteEntity.SynchronizationStatus = SynchronizationStatus.Synchronized;
                    }
                    await client.SaveChangesAsync(cancellationToken);
                }
            }
        }
    }

    /// <summary>
    /// Relays an editing-flag change to the remote command and returns true only if that call, or a
    /// single retry, succeeds. For example, if the first call fails with error lines and the retry
    /// succeeds, the method returns true. A null result from either call gives false.
    /// </summary>
    public async Task<bool> SetDeliveryNoteEditing(SetDeliveryNoteEditingCommand command, CancellationToken cancellationToken = default)
    {
        // The local command is translated field by field into the RPC command of the same name,
        // and the fully qualified name tells the two types apart.
        Core.Application.Client.Features.RPC.DeliveryNotes.Commands.SetDeliveryNoteEditingCommand remoteCommand = new()
        {
            BackendId = command.BackendId,
            Year = command.Year,
            Editing = command.Editing
        };

        var remoteResult = await Mediator.Send(remoteCommand, cancellationToken);
        if (remoteResult != null)
        {
            if (remoteResult.Succeeded)
                return true;
            // On failure the caller's Force callback receives the remote error lines, and its
            // result is placed on the same command object. The retry is sent whatever value Force
            // returns.
            remoteCommand.Force = await command.Force(remoteResult.ErrorLines);
            var remoteRetryResult = await Mediator.Send(remoteCommand, cancellationToken);
            if (remoteRetryResult != null)
                return remoteRetryResult.Succeeded;
        }
        return false;
    }

    /// <summary>
    /// Copies an incoming DTO onto a local entity. Most fields are overwritten directly, and null
    /// strings become empty strings.
    /// </summary>
    private static void UpdateDeliveryNoteEntity(DeliveryNoteEntity deliveryNote, DeliveryNoteDto updatedDeliveryNote)
    {
        // BusinessPremiseId and ElectronicDeviceId keep their current values when the incoming
        // value is null or empty.
        if (!string.IsNullOrEmpty(updatedDeliveryNote.BusinessPremiseId))
        {
            deliveryNote.BusinessPremiseId = updatedDeliveryNote.BusinessPremiseId;
        }
        deliveryNote.CustomerAddress = updatedDeliveryNote.CustomerAddress;
        deliveryNote.CustomerCity = updatedDeliveryNote.CustomerCity;
        deliveryNote.CustomerCountry = updatedDeliveryNote.CustomerCountry;
        deliveryNote.CustomerEMail = updatedDeliveryNote.CustomerEMail;
        deliveryNote.CustomerGSM = updatedDeliveryNote.CustomerGSM;
        deliveryNote.CustomerIBANNumber = updatedDeliveryNote.CustomerIBANNumber;
        deliveryNote.CustomerId = updatedDeliveryNote.CustomerId;
        deliveryNote.CustomerIdentificationNumber = updatedDeliveryNote.CustomerIdentificationNumber;
        deliveryNote.CustomerName = updatedDeliveryNote.CustomerName;
        deliveryNote.CustomerPhoneNumber = updatedDeliveryNote.CustomerPhoneNumber;
        deliveryNote.CustomerPost = updatedDeliveryNote.CustomerPost;
        deliveryNote.CustomerRegistrationNumber = updatedDeliveryNote.CustomerRegistrationNumber;
        deliveryNote.CustomerStreetNumber = updatedDeliveryNote.CustomerStreetNumber;
        deliveryNote.CustomerTempId = updatedDeliveryNote.CustomerTempId;
        deliveryNote.CustomerVAT = updatedDeliveryNote.CustomerVAT;
        deliveryNote.CustomerVATLiability = updatedDeliveryNote.CustomerVATLiability;
        deliveryNote.CustomerTypeId = updatedDeliveryNote.CustomerTypeId;
        deliveryNote.DeliveryNoteDate = updatedDeliveryNote.DeliveryNoteDate;
        deliveryNote.DeliveryNoteText = updatedDeliveryNote.DeliveryNoteText ?? string.Empty;
        // A DeliveryNoteNumber of zero or less keeps the existing number; for example, an incoming
        // 0 leaves a stored 57 in place.
        if (updatedDeliveryNote.DeliveryNoteNumber > 0)
        {
            deliveryNote.DeliveryNoteNumber = updatedDeliveryNote.DeliveryNoteNumber;
        }
        // Unlike the number above, the backend number is always replaced, and a null value clears
        // it to an empty string.
        deliveryNote.DeliveryNoteBackendNumber = updatedDeliveryNote.DeliveryNoteBackendNumber ?? string.Empty;
        deliveryNote.DraftName = updatedDeliveryNote.DraftName ?? string.Empty;
        if (!string.IsNullOrEmpty(updatedDeliveryNote.ElectronicDeviceId))
        {
            deliveryNote.ElectronicDeviceId = updatedDeliveryNote.ElectronicDeviceId;
        }
        deliveryNote.PaymentInDays = updatedDeliveryNote.PaymentInDays;
        deliveryNote.SaveToCodeTable = updatedDeliveryNote.SaveToCodeTable;
        // Only the shop's Id is stored, and a null Shop gives an empty string.
        deliveryNote.ShopId = updatedDeliveryNote.Shop?.Id ?? string.Empty;
        deliveryNote.RecipientName = updatedDeliveryNote.RecipientName ?? string.Empty;
        deliveryNote.RecipientName2 = updatedDeliveryNote.RecipientName2 ?? string.Empty;
        deliveryNote.RecipientAddress = updatedDeliveryNote.RecipientAddress ?? string.Empty;
        deliveryNote.RecipientPost = updatedDeliveryNote.RecipientPost ?? string.Empty;
        deliveryNote.TransactionType = updatedDeliveryNote.TransactionType;
        deliveryNote.Year = updatedDeliveryNote.Year;
        deliveryNote.WarehouseId = updatedDeliveryNote.WarehouseId;
        // The nested object's Id is preferred, then the flat Id field, then an empty string. For
        // example, a null AccountingBookGroup with AccountingBookGroupId "A1" stores "A1".
        deliveryNote.AccountingBookGroup = updatedDeliveryNote.AccountingBookGroup?.Id ?? updatedDeliveryNote.AccountingBookGroupId ?? string.Empty;
        deliveryNote.AccountingBookGroupSource = updatedDeliveryNote.AccountingBookGroupSource;
        deliveryNote.CostCenter = updatedDeliveryNote.CostCenter?.Id ?? updatedDeliveryNote.CostCenterId ?? string.Empty;
        deliveryNote.CostCenterSource = updatedDeliveryNote.CostCenterSource;
        // CostUnit has no flat Id field to fall back on, so a null CostUnit always clears the
        // value.
        deliveryNote.CostUnit = updatedDeliveryNote.CostUnit?.Id ?? string.Empty;
        deliveryNote.Clerk = updatedDeliveryNote.Clerk?.Id ?? updatedDeliveryNote.ClerkId ?? string.Empty;
        deliveryNote.ClerkSource = updatedDeliveryNote.ClerkSource;
        deliveryNote.WorkOrder = updatedDeliveryNote.WorkOrder;
        deliveryNote.Analytic = updatedDeliveryNote.Analytic?.Id ?? updatedDeliveryNote.AnalyticId ?? string.Empty;
        deliveryNote.PaymentMethodType = updatedDeliveryNote.PaymentMethodType;
        deliveryNote.DiscountPercent = updatedDeliveryNote.DiscountPercent;
        deliveryNote.DiscountPercent2 = updatedDeliveryNote.DiscountPercent2;
        deliveryNote.DiscountPercent3 = updatedDeliveryNote.DiscountPercent3;
        deliveryNote.CalculateFromVAT = updatedDeliveryNote.CalculateFromVAT;
        deliveryNote.ConsignmentWarehouseId = updatedDeliveryNote.ConsignmentWarehouseId;
        deliveryNote.ConsignmentWarehouseSource = updatedDeliveryNote.ConsignmentWarehouseSource;
        deliveryNote.OrderBookId = updatedDeliveryNote.OrderBookId;
        deliveryNote.Consignation = updatedDeliveryNote.Consignation;
        deliveryNote.PriceSegmentId = updatedDeliveryNote.PriceSegmentId ?? string.Empty;
        deliveryNote.PriceSegmentSource = updatedDeliveryNote.PriceSegmentSource;
        deliveryNote.DiscountGroup = updatedDeliveryNote.DiscountGroup ?? string.Empty;
        deliveryNote.DiscountGroupSource = updatedDeliveryNote.DiscountGroupSource;
        deliveryNote.InvoiceBookId = updatedDeliveryNote.InvoiceBookId;
        deliveryNote.InvoiceBookSource = updatedDeliveryNote.InvoiceBookSource;
        deliveryNote.Document = updatedDeliveryNote.Document;
    }
}

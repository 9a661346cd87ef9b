using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DeliveryNoteEntity = miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
	public IPosDbContextFactory DbFactory { get; }
	public ClientLocalizer Loc { get; }
	public IMapper Mapper { get; }

	public IRegisterLoginService RegisterLoginService { get; }
	public ICompanyInfoProvider CompanyInfoProvider { get; }

	public IPosAppContext AppContext { get; }

	public IMediator Mediator { get; }
	public ICodeTableCacheService CodeTableCacheService { get; }

	public ICommonParametersLoader ParameterLoader { get; }

	public DeliveryNoteService(
		IPosDbContextFactory dbFactory,
		ClientLocalizer loc,
		IMapper mapper,
		IRegisterLoginService registerLoginService,
		ICompanyInfoProvider companyInfoProvider,
		IPosAppContext appContext,
		IMediator mediator,
		ICodeTableCacheService codeTableCacheService,
		ICommonParametersLoader parameterLoader)
	{
		DbFactory = dbFactory;
		Loc = loc;
		Mapper = mapper;

		RegisterLoginService = registerLoginService;
		CompanyInfoProvider = companyInfoProvider;

		AppContext = appContext;

		Mediator = mediator;
		CodeTableCacheService = codeTableCacheService;
		ParameterLoader = parameterLoader;
	}

#if REPEAT_BUILT_FROM_DeliveryNoteService_NumberQuery // repeat: the build takes this member from DeliveryNoteService.NumberQuery.cs
    /// <summary>
    /// Only previews the next number; nothing is reserved, so the number shown may differ from the
    /// one NewDeliveryNote assigns.
    /// </summary>
    public async Task<DeliveryNoteNumberDto> GetDeliveryNoteNumber(GetDeliveryNoteNumberQuery query, CancellationToken cancellationToken = default)
    {
        return await DocumentNumberingService.PreviewNewNumberAsync(
            query.DeliveryNoteType,
            DocumentType.DispatchNote);
    }
#endif

#if REPEAT_BUILT_FROM_DeliveryNoteService_NewDeliveryNote // repeat: the build takes this member from DeliveryNoteService.NewDeliveryNote.cs
    /// <summary>
    /// Creates and saves a note, taking client, period, user, service and location from the app
    /// context, so any such values in the command are overwritten.
    /// </summary>
    public async Task<Result<DeliveryNoteDto>> NewDeliveryNote(NewDeliveryNoteCommand command, CancellationToken cancellationToken = default)
    {

		string issuingLocationId = string.Empty;

		if (AppContext.GetServiceSetting()?.IssuingLocationId != null)
		{
			issuingLocationId = AppContext.GetServiceSetting()!.IssuingLocationId;
		}

		command.DeliveryNote.ClientId = AppContext.GetInfo().ClientId;
		command.DeliveryNote.WorkPeriodId = AppContext.GetWorkPeriod().WorkPeriodId;
		command.DeliveryNote.UserId = AppContext.GetActiveUser()!.Id;
		command.DeliveryNote.ServiceId = AppContext.GetInfo().ServiceId;
		command.DeliveryNote.IssuingLocationId = issuingLocationId;

		// The empty customer id is only substituted when CustomerTempId is 0; notes with a
		// temporary customer keep whatever CustomerId they carry.
		if (command.DeliveryNote.CustomerTempId == 0)
		{
			if (string.IsNullOrEmpty(command.DeliveryNote.CustomerId))
			{
				command.DeliveryNote.CustomerId = EmptyDocumentConstants.EmptyCustomerId;
			}
		}

        DeliveryNoteExtension.ApplyDefaults(command, CompanyInfoProvider);
        // A missing or malformed location id yields Guid.Empty rather than an exception.
        Guid.TryParse(issuingLocationId, out var locationId);

		// Fiscalization parameters and VAT liability are resolved only for a real customer; the
		// empty customer always gets Unknown.
		if (command.DeliveryNote.CustomerId != EmptyDocumentConstants.EmptyCustomerId)
		{
            var locations = await ParameterLoader.LoadEnhanceParametersAsync();

            DeliveryNoteExtension.ApplyFiscalizationParameters(command, (codeTableId) =>
            {
                return CalculationExtensionHelper.ResolveAllowInvoiceFiscalisation(codeTableId, locationId, locations);
            });

			var customer = await CodeTableCacheService.FindAsync<CustomerDto>(command.DeliveryNote.CustomerId);
            // A customer not found in the cache, or one whose liability is Unknown, is treated as
            // NotLiable, so a real customer never ends up Unknown.
            if (customer != null && customer.VATLiabilityId != (int)VATLiability.Unknown)
            {
                command.DeliveryNote.CustomerVATLiability = customer.VATLiabilityId;
            }
            else
            {
                command.DeliveryNote.CustomerVATLiability = (int)VATLiability.NotLiable;
            }
		}
		else
		{
			command.DeliveryNote.CustomerVATLiability = (int)VATLiability.Unknown;
		}

        // Numbering runs after all lookups and defaults, so an early failure above does not
        // consume a number.
        var numerationResult = await DocumentNumberingService.AssignNewNumberAsync(
            command.DeliveryNote.DeliveryNoteType,
            DocumentType.DispatchNote);

		if (!numerationResult.Success)
		{
			return Result<DeliveryNoteDto>.Failure(numerationResult.ErrorMessage!);
		}

		// The casts throw if Success is true but InternalNumber or Year is null.
		command.DeliveryNote.InternalNumber = (int)numerationResult.InternalNumber!;
		command.DeliveryNote.Year = (short)numerationResult.Year!;

        var responseStatus = ServiceSettingsContextHelper.GetResponseStatus(serviceSetting: AppContext.GetServiceSetting(), AppContext.GetActiveCashdesk()?.PrinterName);

		// Starts as Synchronized; HasSerializationError == 1 downgrades it so the note is picked
		// up again later.
		command.DeliveryNote.SynchronizationStatus = SynchronizationStatus.Synchronized;
		if (command.DeliveryNote.HasSerializationError == 1)
		{
			command.DeliveryNote.SynchronizationStatus = SynchronizationStatus.FullSync;
		}

		// The offline deadline is set only when the service answers Offline and the note has no
		// serialization error; otherwise it is cleared, so a stale deadline from the DTO never
		// survives.
		if ((ResponseStatus)responseStatus == ResponseStatus.Offline && command.DeliveryNote.HasSerializationError == 0)
		{
			// Casting UtcCreationTime throws if it is null, so the creation time must be set
			// before this point.
			command.DeliveryNote.OfflineDeliveryNoteDeadline = CalculationExtensionHelper.GetFiscalizationDealine((DateTime)command.DeliveryNote.UtcCreationTime);
		}
		else
		{
			command.DeliveryNote.OfflineDeliveryNoteDeadline = null;
		}

		DeliveryNoteEntity newObject = Mapper.Map<DeliveryNoteEntity>(command.DeliveryNote);

		// Item ids are filled after mapping and before the save, so every item row is inserted
		// with an id.
		GuidHelper.FillItemIdsForDelivery(newObject);

		int records = 0;

		using (var dbContext = await DbFactory.CreateDbContextAsync())
		{
			try
			{
				dbContext.Database.SetCommandTimeout(TimeSpan.FromSeconds(120));
				dbContext.DeliveryNotes.Add(newObject);
				records = await dbContext.SaveChangesAsync();
			}
			catch (Exception ex)
			{
				await DocumentNumberingService.RollbackNumberAsync(
					newObject.DeliveryNoteType,
					newObject.InternalNumber);

				return Result<DeliveryNoteDto>.Failure(ex.Message);
			}
		}

		// A save that affects nothing is a failure, but the number is not rolled back on this
		// path.
		if (records == 0)
		{
			return Result<DeliveryNoteDto>.Failure("No rows were affected");
		}

		var result = Mapper.Map<DeliveryNoteDto>(newObject);

		// ShowCouponPaymentType is derived from the mapped DTO and is not stored.
		result.ShowCouponPaymentType = ResolveCouponPaymentType(result);
		return Result<DeliveryNoteDto>.Success(result);
	}
#endif

    /// <summary>
    /// Adds an item with fresh ids. Sub-items are stored as separate rows linked to the parent
    /// through CompoundId, not to the note.
    /// </summary>
    public async Task<Result<DeliveryNoteItemDto>> AddDeliveryNoteItem(AddDeliveryNoteItemCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
			if (command.DeliveryNoteItem == null)
			{
				throw new Exception("command.DeliveryNoteItemDto == null");
			}

			var itemToAdd = command.DeliveryNoteItem;

			using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
			{
				var newItem = Mapper.Map<DeliveryNoteItem>(itemToAdd);

				// Make sure a unique id will be used
				newItem.Id = GuidHelper.GetUUID();

				// Part of combo
				if (!string.IsNullOrEmpty(command.CompoundId))
				{
					newItem.CompoundId = command.CompoundId;
					// An item inside a compound belongs only to its parent item, so the note link
					// is cleared.
					newItem.DeliveryNoteId = null;
				}

				// Set the original VAT rates
				if (string.IsNullOrEmpty(newItem.OriginalVATRateId))
				{
					newItem.OriginalVATRateId = newItem.VATRateId;
					newItem.OriginalVATRate = newItem.VATRate;
					newItem.OriginalVATAmount = newItem.VATAmount;
				}

				dbContext.DeliveryNoteItems.Add(newItem);

				if (command.DeliveryNoteItem.SubItems.Count > 0)
				{
					// Sub-items are numbered 1, 2, 3 in the order the command lists them, whatever
					// ConsecutiveNr they arrived with.
					int consecutiveId = 1;

					foreach (var sub in command.DeliveryNoteItem.SubItems)
					{
						var newSub = Mapper.Map<DeliveryNoteItem>(sub);
                        newSub.Id = GuidHelper.GetUUID();
						newSub.CompoundId = newItem.Id;
                        
						newSub.DeliveryNoteId = null;
						newSub.ConsecutiveNr = consecutiveId++;

						dbContext.DeliveryNoteItems.Add(newSub);
					}
				}

				var saveResult = await dbContext.SaveChangesAsync(cancellationToken);
				if (saveResult > 0)
				{
					var resultItem = Mapper.Map<DeliveryNoteItemDto>(newItem);
					// ComponentItems holds the new sub-items only if they were linked to newItem
					// in this context; that linking is left to EF Core.
					resultItem.SubItems = Mapper.Map<List<DeliveryNoteItemDto>>(newItem.ComponentItems);

					return Result<DeliveryNoteItemDto>.Success(resultItem);
				}
				else
				{
					return Result<DeliveryNoteItemDto>.Failure("No rows were affected");
				}
			}
        }
        catch (Exception ex)
        {
			return Result<DeliveryNoteItemDto>.Failure(ex.Message);
        }
    }

    /// <summary>
    /// Returns null when the item, or any sub-item, is missing. A missing sub-item returns before
    /// the save, so nothing is written at all.
    /// </summary>
    public async Task<DeliveryNoteItemDto?> UpdateDeliveryNoteItem(UpdateDeliveryNoteItemCommand command, CancellationToken cancellationToken = default)
    {
        if (command.DeliveryNoteItem == null)
        {
            return null;
        }

        var itemToUpdate = command.DeliveryNoteItem;

        using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
        {
            var existingItem = await dbContext.DeliveryNoteItems
                .Where(f => f.Id == itemToUpdate.Id)
                .FirstOrDefaultAsync(cancellationToken);

            if (existingItem == null)
            {
                return null;
            }
			DeliveryNoteItem itemEntity = Mapper.Map<DeliveryNoteItemDto, DeliveryNoteItem>(itemToUpdate, existingItem);

            foreach (var subItemToUpdate in command.DeliveryNoteItem.SubItems)
			{
				var subItem = await dbContext.DeliveryNoteItems
				.Where(f => f.Id == subItemToUpdate.Id)
				.FirstOrDefaultAsync(cancellationToken);

				if (subItem == null) { return null; }
				// The mapper writes into the tracked entity, so the later save picks up the
				// changes without reassigning it.
				subItem = Mapper.Map<DeliveryNoteItemDto, DeliveryNoteItem>(subItemToUpdate, subItem);
			}

            await dbContext.SaveChangesAsync(cancellationToken);

            return Mapper.Map<DeliveryNoteItemDto>(itemEntity);
        }
    }

#if REPEAT_BUILT_FROM_DeliveryNoteService_DiscardDraft // repeat: the build takes this member from DeliveryNoteService.DiscardDraft.cs
    /// <summary>
    /// Deletes a note and its advances, then returns its number to numbering.
    /// </summary>
    public async Task<bool> DiscardDraftDeliveryNote(DiscardDraftDeliveryNoteCommand command, CancellationToken cancellationToken = default)
    {
        using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
        {
            dbContext.Database.SetCommandTimeout(TimeSpan.FromSeconds(120));

            var documentToDelete = await dbContext.DeliveryNotes
                .Where(f => f.Id == command.Id)
                .FirstOrDefaultAsync(cancellationToken);

            if (documentToDelete == null)
            {
                return false;
            }

            // A copy is taken so the type and number can still be read for the rollback after the
            // tracked entity is removed.
            var resultItem = Mapper.Map<DeliveryNoteEntity>(documentToDelete);

            // ExecuteDelete runs at once, outside SaveChangesAsync, so the advances are gone even
            // if removing the note fails.
            var deleteAdvances = dbContext.DeliveryNoteAdvances
                .Where(f => f.DeliveryNoteId!.Equals(command.Id))
                .ExecuteDelete();

            dbContext.DeliveryNotes.Remove(documentToDelete);

            var deleteResult = await dbContext.SaveChangesAsync(cancellationToken);

            if (deleteResult > 0)
            {
                // The number goes back only when the note row was really deleted.
                await DocumentNumberingService.RollbackNumberAsync(
                    resultItem.DeliveryNoteType,
                    resultItem.InternalNumber);
            }

            return deleteResult > 0;
        }
    }
#endif

    /// <summary>
    /// Returns the id of the new advance; the id comes from the mapped DTO or from defaults on the
    /// entity.
    /// </summary>
    public async Task<Result<string>> AddAdvanceToDeliveryNote(AddAdvanceToDeliveryNoteCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
            if (command.Advance == null)
            {
                throw new Exception("command.Advance == null");
            }

            using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
            {
                var newAdvance = Mapper.Map<DeliveryNoteAdvance>(command.Advance);
                newAdvance.DeliveryNoteId = command.Id;
                newAdvance.ChangeStatus = ChangeStatus.NoChange;
                
                dbContext.DeliveryNoteAdvances.Add(newAdvance);

                var saveResult = await dbContext.SaveChangesAsync(cancellationToken);
                if (saveResult > 0)
                {
                    return Result<string>.Success(newAdvance.Id);
                }
                else
                {
                    return Result<string>.Failure("No rows were affected");
                }
            }
        }
        catch (Exception ex)
        {
            return Result<string>.Failure(ex.Message);
        }
    }

    public async Task<Result> RemoveDeliveryNoteAdvance(RemoveDeliveryNoteAdvanceCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
            if (command.Advance == null)
            {
                throw new Exception("command.Advance == null");
            }

            using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
            {
				// Matched by advance id and note id, so an advance of another note is never
				// removed.
				var advanceToDelete = await dbContext.DeliveryNoteAdvances
                    .Where(f => f.DeliveryNoteId.Equals(command.Id) && f.Id.Equals(command.Advance.AdvanceId))
                    .FirstOrDefaultAsync(cancellationToken);

                if (advanceToDelete != null)
                {
                    dbContext.DeliveryNoteAdvances.Remove(advanceToDelete);
                    var deleteResult = await dbContext.SaveChangesAsync(cancellationToken);
                    
                    if (deleteResult > 0)
                    {
                        return Result.Success();
                    }
                    else
                    {
                        return Result.Failure("No rows were affected");
                    }
                }
                else
                {
                    return Result.Failure("Advance was not found!");
                }
            }
        }
        catch (Exception ex)
        {
            return Result.Failure(ex.Message);
        }
    }

    /// <summary>
    /// Advances are matched by number and year, not by id. A null Advance throws here rather than
    /// returning a Failure as the other advance methods do.
    /// </summary>
    public async Task<Result> EditDeliveryNoteAdvance(EditDeliveryNoteAdvanceCommand command, CancellationToken cancellationToken = default)
    {
        if (command.Advance == null)
        {
            throw new Exception("command.Advance == null");
        }
        using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
        {
            var advanceToEdit = await dbContext.DeliveryNoteAdvances
                .Where(f => f.DeliveryNoteId.Equals(command.Id) && f.AdvanceNumber.Equals(command.Advance.InternalNumber) && f.AdvanceYear == command.Advance.Year)
                .FirstOrDefaultAsync(cancellationToken);

            if (advanceToEdit != null)
            {
                // Nothing is saved when the amount has not changed; that still counts as success.
                // A null Using counts as 0.
                if (command.Advance.Using.GetValueOrDefault() != advanceToEdit.Amount)
                {
                    advanceToEdit.Amount = command.Advance.Using.GetValueOrDefault();

                    // An advance still marked None stays None; only one that already has a change
                    // status is marked Edited.
                    if (advanceToEdit.ChangeStatus != ChangeStatus.NoChange)
                    {
						advanceToEdit.ChangeStatus = ChangeStatus.Edited;
                    }

                    var saveResult = await dbContext.SaveChangesAsync(cancellationToken);
                    if (saveResult > 0)
                    {
                        return Result.Success();
                    }
                    else
                    {
                        return Result.Failure("No rows were affected");
                    }
                }
                
                return Result.Success();
            }
            else
            {
                return Result.Failure("Advance was not found!");
            }
        }
    }

    public async Task<DeliveryNoteDto?> GetDraftDeliveryNote(GetDraftDeliveryNoteQuery query, CancellationToken cancellationToken = default)
    {
		var result = await FindDraftDeliveryNoteAsync(query.Id, cancellationToken);
		if (result == null)
		{
			return null;
		}

		result.ShowCouponPaymentType = ResolveCouponPaymentType(result);
		return result;
	}

#if REPEAT_BUILT_FROM_DeliveryNoteService_EmptyDrafts // repeat: the build takes this member from DeliveryNoteService.EmptyDrafts.cs
	/// <summary>
	/// Empty drafts are those with no customer, no temporary customer and no name, shown either for
	/// this location or for notes with no location.
	/// </summary>
	public async Task<List<DeliveryNoteDto>> GetEmptyDraftDeliveryNotes(GetEmptyDraftDeliveryNotesQuery query, CancellationToken cancellationToken = default)
	{
		using (var dbContext = await DbFactory.CreateDbContextAsync())
		{
			dbContext.Database.SetCommandTimeout(TimeSpan.FromSeconds(120));

			var deliveryNoteHead = await dbContext.DeliveryNotes
				.Where(f =>
					f.Status == (int)DeliveryNoteStatus.Draft &&
					f.CustomerTempId == 0 &&
					f.CustomerId == EmptyDocumentConstants.EmptyCustomerId &&
					(f.DeliveryNoteName == null || f.DeliveryNoteName == "") &&
					(f.IssuingLocationId == null
						|| f.IssuingLocationId == Guid.Empty.ToString()
						|| string.IsNullOrEmpty(f.IssuingLocationId)
						|| f.IssuingLocationId == AppContext.GetInfo().IssuingLocationId))
				.ToListAsync(cancellationToken);

			return Mapper.Map<List<DeliveryNoteDto>>(deliveryNoteHead);
		}
	}
#endif

#if REPEAT_BUILT_FROM_DeliveryNoteService_DraftList // repeat: the build takes this member from DeliveryNoteService.DraftList.cs
	public async Task<List<DeliveryNoteDto>?> GetDraftDeliveryNotes(GetDraftDeliveryNotesQuery query, CancellationToken cancellationToken = default)
	{
		using (var dbContext = await DbFactory.CreateDbContextAsync())
		{
			dbContext.Database.SetCommandTimeout(TimeSpan.FromSeconds(120));

			// Newest drafts come first. A blank, empty-guid or missing location counts as
			// belonging to every location.
			var deliveryNoteHead = await dbContext.DeliveryNotes
				.Where(f =>
					f.Status == (int)DeliveryNoteStatus.Draft &&
					(f.IssuingLocationId == null
						|| f.IssuingLocationId == Guid.Empty.ToString()
						|| string.IsNullOrEmpty(f.IssuingLocationId)
						|| f.IssuingLocationId == AppContext.GetInfo().IssuingLocationId))
				.OrderByDescending(f => f.UtcCreationTime)
				.ToListAsync(cancellationToken);

			return Mapper.Map<List<DeliveryNoteDto>>(deliveryNoteHead);
		}
	}
#endif

    /// <summary>
    /// Throws when the note is missing rather than returning false.
    /// </summary>
    public async Task<bool> UpdateDeliveryNoteLegalPerson(UpdateDeliveryNoteLegalPersonCommand command, CancellationToken cancellationToken = default)
    {
        using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
        {
            var itemToUpdate = await dbContext.DeliveryNotes
                .Where(f => f.Id == command.Id)
                .FirstOrDefaultAsync(cancellationToken);

            if (itemToUpdate == null)
            {
                throw new UserFriendlyException("Delivery note does not exist!", Loc.GetExceptionDeliveryNoteNotExist());
            }

            // With no person, the caller's flag is kept; registry data gives 1 and manual entry
            // gives 3. Any other response type leaves 0.
            int tempIdFlag = 0;
            if (command.Person == null)
            {
                tempIdFlag = command.IsTemporaryPersonId;
            }
            else if (command.Person.ResponseType == LegalPersonResponse.VPI)
            {
                tempIdFlag = 1;
            }
            else if (command.Person.ResponseType == LegalPersonResponse.Manual)
            {
                tempIdFlag = 3;
            }

            itemToUpdate.CustomerTempId = tempIdFlag;
            // A null person clears every customer field to empty, with liability Unknown.
            itemToUpdate.CustomerId = command.Person?.Id ?? string.Empty;
            itemToUpdate.CustomerName = command.Person?.Name ?? string.Empty;
            itemToUpdate.CustomerAddress = command.Person?.Address ?? string.Empty;
            itemToUpdate.CustomerStreetNumber = command.Person?.StreetNumber ?? string.Empty;
            itemToUpdate.CustomerPost = command.Person?.PostCode ?? string.Empty;
            itemToUpdate.CustomerCity = command.Person?.City ?? string.Empty;
            itemToUpdate.CustomerCountry = command.Person?.CountryCode ?? string.Empty;
            itemToUpdate.CustomerVAT = command.Person?.VatNumber ?? string.Empty;
            itemToUpdate.CustomerVATLiability = command.Person?.VATLiability ?? VATLiability.NoData;
            itemToUpdate.CustomerRegistrationNumber = command.Person?.RegistrationNumber ?? string.Empty;
            itemToUpdate.CustomerIdentificationNumber = command.Person?.IdentificationNumber ?? string.Empty;
            itemToUpdate.CustomerIBANNumber = command.Person?.IBANNumber ?? string.Empty;
            itemToUpdate.CustomerPhoneNumber = command.Person?.PhoneNumber ?? string.Empty;
            itemToUpdate.CustomerGSM = command.Person?.GSM ?? string.Empty;
            itemToUpdate.CustomerEMail = command.Person?.EMail ?? string.Empty;
            itemToUpdate.CustomerTypeId = command.Person?.TypeId ?? string.Empty;
            itemToUpdate.CustomerDiscount = command.Person?.Discount;

            itemToUpdate.SaveToCodeTable = command.Person?.SaveToCodeTable ?? false;
            

            // Sets NotSynchronized only when no status exists yet; an existing status is left
            // unchanged.
            itemToUpdate.SynchronizationStatus ??= SynchronizationStatus.FullSync;
            await dbContext.SaveChangesAsync(cancellationToken);

            return true;
        }
    }

    public async Task<bool> UpdateDeliveryNoteDraftName(UpdateDeliveryNoteDraftNameCommand command, CancellationToken cancellationToken = default)
    {
        using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
        {
            var itemToUpdate = await dbContext.DeliveryNotes
                .Where(f => f.Id == command.Id)
                .FirstOrDefaultAsync(cancellationToken);

            if (itemToUpdate == null)
            {
                throw new UserFriendlyException("Delivery note does not exist!", Loc.GetExceptionDeliveryNoteNotExist());
            }

            itemToUpdate.DraftName = command.DraftName ?? string.Empty;

            itemToUpdate.SynchronizationStatus ??= SynchronizationStatus.FullSync;
            await dbContext.SaveChangesAsync(cancellationToken);

            return true;
        }
    }

    /// <summary>
    /// Works as an upsert: an unknown id creates a new note with that id.
    /// </summary>
    public async Task<bool> UpdateDeliveryNote(UpdateDeliveryNoteCommand command, CancellationToken cancellationToken = default)
    {
        if (command.DeliveryNote == null)
        {
            throw new ArgumentNullException("DeliveryNote");
        }

        using (var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken))
        {
            var itemToUpdate = await dbContext.DeliveryNotes
                .Where(f => f.Id == command.DeliveryNote.Id)
                .FirstOrDefaultAsync(cancellationToken);

            if (itemToUpdate == null)
            {
                itemToUpdate = new DeliveryNoteEntity() { Id = command.DeliveryNote.Id };
                dbContext.DeliveryNotes.Add(itemToUpdate);
            }

            UpdateDeliveryNoteEntity(itemToUpdate, command.DeliveryNote);
            itemToUpdate.SynchronizationStatus ??= SynchronizationStatus.FullSync;
            
            await dbContext.SaveChangesAsync(cancellationToken);

            return true;
        }
    }
}

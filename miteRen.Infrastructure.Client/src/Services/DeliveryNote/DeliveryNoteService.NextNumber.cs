using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote
{
    public partial class DeliveryNoteService : IDeliveryNoteService
    {
        /// <summary>
        /// Returns one more than the largest DeliveryNoteNumber among Created notes of the current
        /// year. A null number counts as 0. With no such notes, DefaultIfEmpty supplies one null
        /// row, so the result is 1.
        /// </summary>
        public async Task<int> GetNextDeliveryNoteNumberOnlyAsync(CancellationToken cancellationToken)
        {
            using var db = DbFactory.CreateDbContext();

            // DefaultIfEmpty is needed because MaxAsync throws on an empty sequence.
            var maxNumber = await db.DeliveryNotes
                    .Where(f => f.DocumentStatus == DocumentStatus.Draft
                         && f.Year == DateTime.Now.Year)
                .DefaultIfEmpty()
                .MaxAsync(m => m != null ? m.DeliveryNoteNumber.GetValueOrDefault() + 1 : 1, cancellationToken);

            return maxNumber;
        }

        public async Task<Result> RecalculateNextDeliveryNoteNumberAsync(CancellationToken cancellationToken)
        {
            try
            {
                // This cast requires the app context to be a PosAppContext. Any other type throws
                // InvalidCastException, which the catch below returns as a failure.
                var currentPOSDevice = ((PosAppContext)CompanyInfoProvider.AppContext).CurrentPosDevice;

                // The time is read once so both year filters compare against the same year, even
                // if the call runs across midnight at year end.
                var currentDateTime = DateTime.Now;

                await using var db = await DbFactory.CreateDbContextAsync(cancellationToken);

                await db.DeliveryNotes
                    .Where(f => f.DocumentStatus == DocumentStatus.Completed && f.Year == currentDateTime.Year)
                    .Where(f => currentPOSDevice == null || (f.BusinessPremiseId.Equals(currentPOSDevice.BusinessPremiseID) && f.ElectronicDeviceId.Equals(currentPOSDevice.ElectronicDeviceID)))
                    .DefaultIfEmpty()
                    .MaxAsync(m => m != null ? m.DeliveryNoteNumber.GetValueOrDefault() : 0, cancellationToken);

                // A null Year counts as 0, and with no completed invoices the result is 0.
                var maxInvoiceYear = await db.Invoices
                    .Where(f => f.DocumentStatus == DocumentStatus.Completed)
                    .Where(f => currentPOSDevice == null || (f.BusinessPremiseId.Equals(currentPOSDevice.BusinessPremiseID) && f.ElectronicDeviceId.Equals(currentPOSDevice.ElectronicDeviceID)))
                    .DefaultIfEmpty()
                    .MaxAsync(m => m != null ? m.Year.GetValueOrDefault() : 0, cancellationToken);

                // Success is returned without contacting the server only when a completed invoice
                // exists (year not 0) and its year is not later than the current year.
                if (maxInvoiceYear <= currentDateTime.Year && maxInvoiceYear != 0)
                {
                    return Result.Success();
                }

                // The server sync depends on AppContext.CurrentPosDevice, not on the device read
                // through the cast above.
                if (AppContext.CurrentPosDevice != null)
                {
                    // Fetches this device's notes created from one month ago until now.
                    var query = new GetDeliveryNotesQuery
                    {
                        BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
                        ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID,
                        DateTo = DateTime.Now,
                        DateFrom = DateTime.Today.AddMonths(-1)
                    };

                    await Mediator.Send(query, cancellationToken);

                    await db.SaveChangesAsync(cancellationToken);

                    return Result.Success();
                }

                return Result.Failure("Device context is missing!");
            }
            catch (Exception ex)
            {
                // Every exception, including cancellation, ends up as a failure carrying only its
                // message.
                return Result.Failure(ex.Message);
            }
        }

        /// <summary>
        /// The number a new draft shows until it is issued.
        /// </summary>
        public Task<int> GetNextDraftNumber(GetDeliveryNoteNextDraftNumberQuery query, CancellationToken cancellationToken = default) =>
            GetNextDeliveryNoteNumberOnlyAsync(cancellationToken);

        /// <summary>
        /// Stores the back end's delivery notes that are not here yet, as synchronized.
        /// </summary>
        public async Task<Result> GetExisitingDeliveryNotes(GetExistingDeliveryNotesQuery request, CancellationToken cancellationToken = default)
        {
            try
            {
                var remote = await Mediator.Send(new GetDeliveryNotesQuery(), cancellationToken);
                if (remote == null || !remote.Succeeded || remote.Data == null)
                {
                    return remote is null ? Result.Failure("No delivery notes were received.") : Result.Failure(remote.Errors);
                }

                await using var db = await DbFactory.CreateDbContextAsync(cancellationToken);
                foreach (var dto in remote.Data.DeliveryNotesEnumerable ?? remote.Data.DeliveryNotesQueryable ?? Enumerable.Empty<DeliveryNoteDto>())
                {
                    if (await db.DeliveryNotes.AnyAsync(d => d.Id == dto.Id, cancellationToken))
                    {
                        continue;
                    }
                    var entity = Mapper.Map<Core.Domain.Client.Entities.DeliveryNote.DeliveryNote>(dto);
                    entity.SynchronizationStatus = SynchronizationStatus.Synchronized;
                    db.DeliveryNotes.Add(entity);
                    await db.SaveChangesAsync(cancellationToken);
                }
                return Result.Success();
            }
            catch (Exception ex)
            {
                return Result.Failure(ex.Message);
            }
        }

#if REPEAT_BUILT_FROM_DeliveryNoteService_PagedList // repeat: the build takes the paged list from DeliveryNoteService.PagedList.cs (GetPagedDeliveryNotes)
        public async Task<DeliveryNoteListModel> GetPagedDeliveryNotesAsync(GetPagedDeliveryNotesQuery query, CancellationToken cancellationToken)
        {
            // Each filter that is null or unset is skipped. StringFilter matches as a substring of
            // the number, year, date text or customer name.
            var filteredDeliveryNotes = DbContext.DeliveryNotes.Where(x =>
                (query.StringFilter == null || (
                (x.DeliveryNoteNumber != null && EF.Functions.Like(x.DeliveryNoteNumber.ToString()!, $"%{query.StringFilter}%"))
                || (x.Year != null && EF.Functions.Like(x.Year.ToString()!, $"%{query.StringFilter}%"))
                || (x.DeliveryNoteDate != null && EF.Functions.Like(x.DeliveryNoteDate.ToString()!, $"%{query.StringFilter}%"))
                || (x.Customer != null && EF.Functions.Like(x.Customer, $"%{query.StringFilter}%"))
                )) &&
                (!query.CustomerId.HasValue || (query.CustomerId.HasValue && x.CustomerId == query.CustomerId)) &&
                (query.DeliveryNoteNumber == null || x.DeliveryNoteNumber == query.DeliveryNoteNumber) &&
                (query.BusinessPremiseID == null || x.BusinessPremiseId == query.BusinessPremiseID) &&
                (query.ElectronicDeviceID == null || x.ElectronicDeviceId == query.ElectronicDeviceID) &&
                (!query.OperatorId.HasValue || x.CreatedOperatorId == query.OperatorId) &&
                (query.DocumentStatus == null || x.DocumentStatus == query.DocumentStatus) &&
                (!query.DeliveryNoteType.HasValue || x.DeliveryNoteType == query.DeliveryNoteType) &&
                (!query.Year.HasValue || x.Year == query.Year) &&
                (!query.DateFrom.HasValue || query.DateFrom == null || (x.CreatedOn >= query.DateFrom)) &&
                (!query.DateTo.HasValue || query.DateTo == null || (x.CreatedOn <= query.DateTo))

            );

            var deliveryNoteEntities = await filteredDeliveryNotes.OrderByDescending(o => o.CreatedOn)
            .Skip(query.PageNumber * query.PageSize)
            .Take(query.PageSize)
            .ToListAsync(cancellationToken);

            // PageNumber is zero-based. For example, page 2 with size 20 skips 40 rows.
            var deliveryNoteDtos = deliveryNoteEntities.Select(e => {
                var dto = Mapper.Map<DeliveryNoteDto>(e);
                // Items are ordered by tax category, then by ordinal number within each category.
                dto.Items = dto.Items.OrderBy(item => item.TaxCategory).ThenBy(item => item.OrdinalNumber).ToList();

                return dto;
            }).ToList();

            var result = new DeliveryNoteListModel
            {
                Items = deliveryNoteDtos,
                TotalItems = await filteredDeliveryNotes.CountAsync(cancellationToken),
                PageIndex = query.PageNumber,
                PageSize = query.PageSize
            };

            // 2️⃣ Provide default offline status for each item
            foreach (var item in result.Items)
            {
                // The offline default is set first, so a note keeps it if the server call fails or
                // leaves that note out.
                ApplyOfflineDefaultStatus(item);
            }

            // 3️⃣ Check with server for actual statuses
            var ids = result.Items.Select(r => r.Id).ToList();
            if (ids is not null && ids.Count > 0)
            {
                var checkStatusQuery = new CheckDeliveryNoteStatusQuery(ids);
                var resultStatus = await Mediator.Send(checkStatusQuery, cancellationToken);

                // A null or unsuccessful reply leaves every note with its offline default.
                if (resultStatus is not null && resultStatus.Succeeded)
                {
                    var statusResult = resultStatus.Data!;
                    foreach (var item in result.Items)
                    {
                        // A note whose id is missing from the reply keeps its default status.
                        var statusItem = statusResult.FirstOrDefault(f => f.Id == item.Id);
                        if (statusItem is not null)
                        {
                            item.VerificationStatus = statusItem.Status;
                        }
                    }
                }
            }
            return result;
        }
#endif
    }
}

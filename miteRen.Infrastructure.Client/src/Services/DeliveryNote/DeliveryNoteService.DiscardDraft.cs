using miteRen.Common;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote
{
    public partial class DeliveryNoteService : IDeliveryNoteService
    {
        /// <summary>
        /// Returns true only when at least one row was deleted. With DiscardAll set, Id is ignored
        /// and every Incomplete note is removed. Otherwise only the Incomplete note with the given
        /// Id is removed, and finished notes are never touched.
        /// </summary>
        public async Task<bool> DiscardDraftDeliveryNote(DiscardDraftDeliveryNoteCommand command, CancellationToken cancellationToken = default)
        {
            using var db = await DbFactory.CreateDbContextAsync(cancellationToken);

            if (!command.DiscardAll)
            {
                var deliveryNote = await db.DeliveryNotes
                    .FirstOrDefaultAsync(f => f.DocumentStatus == DocumentStatus.Draft && f.Id == command.Id, cancellationToken);

                if (deliveryNote is null)
                    return false;

                db.DeliveryNotes.Remove(deliveryNote);

                return await db.SaveChangesAsync(cancellationToken) > 0;
            }

            var deliveryNotes = await db.DeliveryNotes
                .Where(f => f.DocumentStatus == DocumentStatus.Draft)
                .ToListAsync(cancellationToken);

            // No drafts means nothing to save, so the method reports false instead of calling
            // SaveChanges.
            if (deliveryNotes is not null && deliveryNotes.Any())
            {
                db.DeliveryNotes.RemoveRange(deliveryNotes);

                return await db.SaveChangesAsync(cancellationToken) > 0;
            }

            return false;
        }

#if REPEAT_BUILT_FROM_DeliveryNoteService_Finish // repeat: the build takes this member from DeliveryNoteService.Finish.cs
        /// <summary>
        /// Copies the header and matching line values from the request onto a stored draft, assigns
        /// the next transaction number and saves the result. Returns the request DTO on success, or
        /// null when no draft matches or any step fails.
        /// </summary>
        public async Task<DeliveryNoteDto?> FinishDeliveryNoteAsync(FinishDeliveryNoteCommand command, CancellationToken cancellationToken = default)
        {
            using var db = await DbFactory.CreateDbContextAsync(cancellationToken);

            try
            {
                // Only drafts qualify. A note that is already finished, or an unknown Id, yields
                // null, the same result as a failure caught below.
                var deliveryNote = await db.DeliveryNotes
                    .FirstOrDefaultAsync(f => f.DocumentStatus == DocumentStatus.Incomplete && f.Id == command.Id, cancellationToken);

                if (deliveryNote is null)
                    return null;

                // The status comes from the request. If the request still carries Incomplete, the
                // note stays a draft and can later be discarded or finished again.
                deliveryNote.DocumentStatus = command.DeliveryNote.DocumentStatus;
                deliveryNote.Created = command.DeliveryNote.Created;
                deliveryNote.Issued = command.DeliveryNote.Issued;
                // The generated transaction number takes precedence. The number sent in the
                // request is used only when the generator returns null.
                deliveryNote.DeliveryNoteNumber = await ValueGenerator.GetNextTransactionNumberAsync(cancellationToken: cancellationToken) ?? command.DeliveryNote.DeliveryNoteNumber;
                deliveryNote.TransactionEventTypeKey = command.DeliveryNote.TransactionEventTypeKey;
                deliveryNote.StoreId = command.DeliveryNote.StoreId;
                deliveryNote.StoreKey = command.DeliveryNote.StoreKey;
                deliveryNote.StoreExtKey = command.DeliveryNote.StoreExtKey;
                // StoreName is a translated value. Only the main language entry is replaced, with
                // the name from command.Store rather than from command.DeliveryNote, so other
                // language entries on the draft are kept.
                deliveryNote.StoreName = Domain.Client.Entities.Translation.Translation.SetTranslation(deliveryNote.StoreName, LanguageSettings.GetISO369LanguageName(LanguageSettings.MainLanguage), command.Store.Name);
                deliveryNote.OperatorKey = command.DeliveryNote.OperatorKey;
                deliveryNote.OperatorName = command.DeliveryNote.OperatorName;
                deliveryNote.OperatorLoginName = command.DeliveryNote.OperatorLoginName;
                deliveryNote.CustomerId = command.DeliveryNote.CustomerId;
                deliveryNote.CustomerKey = command.DeliveryNote.CustomerKey;
                deliveryNote.CustomerExtKey = command.DeliveryNote.CustomerExtKey;
                deliveryNote.CustomerName = command.DeliveryNote.CustomerName;
                deliveryNote.CustomerFullName = command.DeliveryNote.CustomerFullName;
                deliveryNote.ResellerId = command.DeliveryNote.ResellerId;
                deliveryNote.ResellerKey = command.DeliveryNote.ResellerKey;
                deliveryNote.ResellerExtKey = command.DeliveryNote.ResellerExtKey;
                deliveryNote.ResellerName = command.DeliveryNote.ResellerName;
                deliveryNote.ResellerFullName = command.DeliveryNote.ResellerFullName;
                deliveryNote.PaymentMethodId = command.DeliveryNote.PaymentMethodId;
                deliveryNote.PaymentMethodKey = command.DeliveryNote.PaymentMethodKey;
                deliveryNote.PaymentMethodExtKey = command.DeliveryNote.PaymentMethodExtKey;
                deliveryNote.PaymentMethodName = command.DeliveryNote.PaymentMethodName;
                deliveryNote.PaymentMethodType = command.DeliveryNote.PaymentMethodType;
                deliveryNote.CurrencyKey = command.DeliveryNote.CurrencyKey;
                deliveryNote.CurrencyExtKey = command.DeliveryNote.CurrencyExtKey;
                deliveryNote.CurrencyName = command.DeliveryNote.CurrencyName;
                deliveryNote.CurrencyAmount = command.DeliveryNote.CurrencyAmount;
                deliveryNote.DocumentNote = command.DeliveryNote.DocumentNote;
                deliveryNote.ISSDocumentNumber = command.DeliveryNote.ISSDocumentNumber;
                deliveryNote.Description = command.DeliveryNote.Description;
                deliveryNote.ExchangeRateDate = command.DeliveryNote.ExchangeRateDate;
                deliveryNote.ExchangeRate = command.DeliveryNote.ExchangeRate;
                deliveryNote.ExchangeRateUnit = command.DeliveryNote.ExchangeRateUnit;
                deliveryNote.ExchangeRateListKey = command.DeliveryNote.ExchangeRateListKey;
                deliveryNote.ExchangeRateListExtKey = command.DeliveryNote.ExchangeRateListExtKey;
                deliveryNote.ExchangeRateListName = command.DeliveryNote.ExchangeRateListName;
                deliveryNote.DiscountPercent = command.DeliveryNote.DiscountPercent;
                deliveryNote.OriginalPrice = command.DeliveryNote.OriginalPrice;
                deliveryNote.Amount = command.DeliveryNote.Amount;

                foreach (var item in command.DeliveryNote.Items)
                {
                    // Lines are matched by Sequence alone, and only lines already on the draft are
                    // updated. A request line with no matching Sequence is skipped, never added,
                    // and draft lines absent from the request keep their stored values. If two
                    // draft lines share a Sequence, only the first is updated.
                    var copyItem = deliveryNote.Items.FirstOrDefault(f => f.Sequence == item.Sequence);
                    if (copyItem is null)
                        continue;

                    copyItem.Quantity = item.Quantity;
                    copyItem.Price = item.Price;
                    copyItem.Amount = item.Amount;
                    copyItem.ManualDiscountPercent = item.ManualDiscountPercent;
                    copyItem.ManualLumpDiscount = item.ManualLumpDiscount;
                    copyItem.ManualDiscountAmountWithTax = item.ManualDiscountAmountWithTax;
                    copyItem.ManualDiscountReason = item.ManualDiscountReason;
                    copyItem.ManualDiscountClerkId = item.ManualDiscountClerkId;
                    copyItem.ManualDiscountClerkKey = item.ManualDiscountClerkKey;
                    copyItem.ManualDiscountClerkExtKey = item.ManualDiscountClerkExtKey;
                    copyItem.ManualDiscountClerkName = item.ManualDiscountClerkName;
                    copyItem.ManualDiscountClerkLoginName = item.ManualDiscountClerkLoginName;
                }

                // This is the only write. Nothing is persisted if any earlier step throws, but a
                // number already drawn from the generator is not returned to it.
                await db.SaveChangesAsync();

                // The request DTO is returned as sent, not remapped from the saved entity. Its
                // DeliveryNoteNumber can therefore differ from the number that was stored when the
                // generator supplied one.
                return command.DeliveryNote;
            }
            catch (Exception ex)
            {
                Logger.LogError(nameof(FinishDeliveryNoteAsync), ex);
                return null;
            }
        }
#endif
    }
}

/*
 * Client-side gateway to the delivery note gRPC service. Each method obtains a client from the
 * base class using the incoming command or query, builds a request (usually through AutoMapper),
 * awaits the remote call and turns the JSON strings carried in the reply into DTOs. Read methods
 * mark the DTOs as synchronized, and the single-note read also assigns a missing id and
 * recalculates each item's VAT figures. Write methods stream their results as async sequences,
 * while the editing call reports its outcome as a Result.
 */
using AutoMapper;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Utils;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using System.Text.Json;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote
{
    /// <summary>
    /// The channel provider and version service go to the base client; the mapper and VAT rate
    /// provider are kept on this class.
    /// </summary>
    public class DeliveryNoteRemoteService(IMapper mapper, GrpcChannelProvider channelProvider, IVersionService versionService, IVATRateProvider vatRateProvider) : BaseRpcClient<DeliveryNotes.DeliveryNotesClient>(channelProvider, versionService), IDeliveryNoteRemoteService
    {
        public IMapper Mapper { get; } = mapper;

        public IVATRateProvider VATRateProvider { get; } = vatRateProvider;

        /// <summary>
        /// One options instance with default settings is used for every deserialization here, so
        /// JSON property names must match the DTO names case-sensitively.
        /// </summary>
        private JsonSerializerOptions JsonSerializerOptions { get; } = new JsonSerializerOptions();

        public async Task<DeliveryNoteListModel> GetDeliveryNotes(GetDeliveryNotesQuery query, CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var request = Mapper.Map<GetDeliveryNoteHeadRequest>(query);
            var response = await client.GetDeliveryNoteHeadsAsync(
                request,
                cancellationToken: cancellationToken
            );

            // A null reply produces an empty list with Total 0 instead of an exception.
            if (response != null)
            {
                var deliveryNoteItems = new List<DeliveryNoteDto>();
                foreach (var responseDeliveryNote in response.DeliveryNotes)
                {
                    // A payload that deserializes to null is dropped. Total still comes from the
                    // server, so it can exceed the number of returned items.
                    var dto = JsonSerializer.Deserialize<DeliveryNoteDto>(responseDeliveryNote.SerializedDeliveryNote, JsonSerializerOptions);

                    if (dto != null)
                    {
                        dto.SynchronizationStatus = SynchronizationStatus.Synchronized;
                        deliveryNoteItems.Add(dto);
                    }
                }

                return new DeliveryNoteListModel()
                {
                    DeliveryNotesEnumerable = deliveryNoteItems,
                    Total = response.Total
                };
            }

            return new DeliveryNoteListModel()
            {
                DeliveryNotesEnumerable = [],
                Total = 0
            };
        }

        /// <summary>
        /// This is an async iterator, so the remote call only happens once the caller starts
        /// enumerating, and any exception surfaces on the first MoveNextAsync.
        /// </summary>
        public async IAsyncEnumerable<DeliveryNoteDto> SetDeliveryNotes(SetDeliveryNoteCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var request = Mapper.Map<SetDeliveryNoteRequest>(command);
            var response = await client.SetDeliveryNotesAsync(
                request,
                cancellationToken: cancellationToken
            );

            if (response.Success)
            {
                foreach (var responseDeliveryNote in response.DeliveryNotes)
                {
                    var dto = JsonSerializer.Deserialize<DeliveryNoteDto>(responseDeliveryNote.SerializedDeliveryNote, JsonSerializerOptions);

                    if (dto != null)
                    {
                        yield return dto;
                    }
                }
            }
            else
            {
                // A failed reply throws before any note is yielded, so the caller never gets a
                // partial sequence in that case.
                throw new Exception(response.ErrorMessage);
            }
        }

        public async IAsyncEnumerable<DeliveryNoteUpdatePrintCopyDto> SetPrintCopyDeliveryNotes(SetPrintCopyDeliveryNotesCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            // The request is built by hand instead of through the mapper, and it asks the server
            // to assign delivery note numbers.
            var request = new SetDeliveryNoteRequest() { RequestDeliveryNoteNumber = true };
            // A null DeliveryNotes collection sends a request with no notes.
            foreach (var deliveryNoteDto in command.DeliveryNotes ?? [])
            {
                request.DeliveryNotes.Add(new global::miteRen.gRPC.Protos.DeliveryNote()
                {
                    // Notes are serialized with default options, not the shared property, though
                    // both use default settings.
                    SerializedDeliveryNote = JsonSerializer.Serialize(deliveryNoteDto)
                });
            }
            var response = await client.SetPrintCopyDeliveryNotesAsync(
                request,
                cancellationToken: cancellationToken
            );

            // This reply has no Success check, so every non-null payload is yielded.
            foreach (var responseDeliveryNote in response.DeliveryNotes)
            {
                var dto = JsonSerializer.Deserialize<DeliveryNoteUpdatePrintCopyDto>(responseDeliveryNote.SerializedDeliveryNote, JsonSerializerOptions);

                if (dto != null)
                {
                    yield return dto;
                }
            }
        }

        public async Task<DeliveryNoteDto?> GetDeliveryNote(GetDeliveryNoteQuery query, CancellationToken cancellationToken = default)
        {
            // No server call is made without a document number; the caller gets null here, but an
            // empty DTO at the end when the server returns nothing usable.
            if (string.IsNullOrEmpty(query.DocumentNumber))
            {
                return null;
            }

            var client = PrepareClient(query);
            var request = Mapper.Map<GetSpecificDeliveryNoteRequest>(query);
            var response = await client.GetDeliveryNoteAsync(
                request,
                cancellationToken: cancellationToken
            );

            if (response != null)
            {
                var dto = JsonSerializer.Deserialize<DeliveryNoteDto>(response.DeliveryNote.SerializedDeliveryNote, JsonSerializerOptions);

                if (dto != null)
                {
                    dto.SynchronizationStatus = SynchronizationStatus.Synchronized;

                    if (string.IsNullOrEmpty(dto.Id))
                    {
                        // Notes that arrive without an id get a new one, so the rest of the client
                        // can rely on Id being set.
                        dto.Id = GuidHelper.GetUUID();
                    }

                    // Each item awaits its own rate lookup in turn, so a note with n items makes n
                    // sequential provider calls.
                    foreach (var item in dto.Items)
                    {
                        // The rate is looked up as valid at the note's date. If the
                        // provider returns nothing, OriginalVATRate becomes null, and so do the
                        // multiplier and both amounts below.
                        item.OriginalVATRate = (await VATRateProvider.GetVATRate(item.OriginalVATRateId, dto.DeliveryNoteDate))?.Rate;
                        // For a rate of 20 the multiplier is 1 + 20/100 = 1.2.
                        decimal? vatMultiplier = 1 + item.OriginalVATRate / 100;

                        decimal? originalVATAmount;
                        if (item.Type != "B" && item.Type != "V")
                        { 
                            originalVATAmount = (item.BaseValueWithoutVAT * vatMultiplier).RoundTo2(MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            originalVATAmount = (item.BaseValueWithoutVAT * vatMultiplier).RoundTo2(MidpointRounding.AwayFromZero);
                        }

                        // Subtracting the base leaves only the VAT part. With a base of 100 and a
                        // rate of 20, the gross is 120 and the stored amount is 20.
                        item.OriginalVATAmount = originalVATAmount - item.BaseValueWithoutVAT; 

                    }

                    return dto;
                }
            }

            // A null reply or payload gives a fresh empty DTO instead of null.
            return new DeliveryNoteDto();
        }

        public async Task<Result> SetDeliveryNoteEditing(SetDeliveryNoteEditingCommand command, CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var request = Mapper.Map<SetDeliveryNoteEditingRequest>(command);
            var response = await client.SetDeliveryNoteEditingAsync(
                request,
                cancellationToken: cancellationToken
            );

            // Unlike SetDeliveryNotes, a failure here is returned to the caller as a Result
            // carrying the server's message, not thrown.
            if (response.Success)
            {
                return Result.Success();
            }
            else
            {
                return Result.Failure(response.ErrorMessage);
            }
        }
    }
}

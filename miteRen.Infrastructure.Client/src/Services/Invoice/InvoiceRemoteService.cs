/*
 * Turns application queries and commands about invoices into gRPC calls on the Invoices service,
 * and turns the replies back into DTOs. Each method first obtains a client from the base class's
 * PrepareClient, passing the request. It then builds the proto request, either through AutoMapper
 * or by hand, makes the call, and turns the reply into DTOs, mostly by deserializing JSON payloads
 * with the one shared options instance. Both server-streaming reads and unary replies that carry
 * lists are exposed as async iterators, so no request is sent until the caller starts enumerating.
 * The three methods that return a Task give back a DTO, null or a Result instead.
 */
using AutoMapper;
using Google.Protobuf.WellKnownTypes;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using miteRen.Logger.Interfaces;
using Country = miteRen.Common.Enumerations.Country;
using System.Text.Json;

namespace miteRen.Infrastructure.Client.Services.Invoice
{
    /// <summary>
    /// Every public method takes its request object to PrepareClient before doing anything else, so
    /// the client used for a call is chosen per request rather than held as a field.
    /// </summary>
    public class InvoiceRemoteService : BaseRpcClient<Invoices.InvoicesClient>, IInvoiceRemoteService
    {
        public IMapper Mapper { get; }
        public ILogger Logger { get; }
        public ICommonParametersLoader ParametersLoader { get; }
        /// <summary>
        /// Created once in the constructor with default settings and reused for every
        /// deserialization. The serializing calls in this class pass null options instead, which
        /// also means default settings.
        /// </summary>
        private JsonSerializerOptions JsonSerializerOptions { get; }

        public InvoiceRemoteService(IMapper mapper, GrpcChannelProvider channelProvider, IVersionService versionService, ILogger logger, ICommonParametersLoader parametersLoader) : base(channelProvider, versionService)
        {
            Mapper = mapper;
            Logger = logger;
            ParametersLoader = parametersLoader;
            JsonSerializerOptions = new JsonSerializerOptions();
        }

        /// <summary>
        /// Server-streaming read: invoices are yielded one at a time as they arrive, not collected
        /// first.
        /// </summary>
        public async IAsyncEnumerable<InvoiceDto> GetInvoices(GetInvoicesQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var invQuery = Mapper.Map<GetInvoiceRequest>(query);

            // The using declaration disposes the call when the loop ends, or when the consumer
            // stops enumerating early and disposes the iterator.
            using var call = client.GetInvoices(invQuery, cancellationToken: cancellationToken);

            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                // A payload that deserializes to null, such as the JSON literal null, is skipped
                // instead of yielded.
                if (JsonSerializer.Deserialize<InvoiceDto>(call.ResponseStream.Current.SerializedInvoice, JsonSerializerOptions) is InvoiceDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Sends all invoices in one unary call and yields the server's returned invoices. Logging,
        /// the call and any exception all happen only once enumeration begins.
        /// </summary>
        public async IAsyncEnumerable<InvoiceDto> SetInvoices(SetInvoicesCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var invoices = Mapper.Map<SetInvoicesRequest>(command);

            // A null Invoices list becomes an empty list, so the Count check skips logging.
            // Example: an invoice with an empty Payments collection and TotalPayment 12.50 is
            // logged, while one with TotalPayment 0 is not. Each invoice's Payments must be
            // non-null here.
            var invoicesWithNoPayment = command.Invoices?.Where(f => f.Payments.Count == 0 && (f.TotalPayment != 0)).ToList() ?? [];

            if (invoicesWithNoPayment.Count != 0)
            {
                foreach (var inv in invoicesWithNoPayment)
                {
                    // Logging is informational only. These invoices are still sent in the same
                    // request below. When CommonParameters is not loaded, the default country is
                    // passed to GetFURSNumber.
                    Logger.AddToLog("Invoice sync", $"No payments for invoice {inv.GetFURSNumber(ParametersLoader.CommonParameters?.Country ?? default)}", LogType.Info);
                }
            }
            // The request sent is the mapped one from above, not the filtered list, so every
            // invoice in the command goes to the server.
            var rpcInvoices = await client.SetInvoicesAsync(invoices, cancellationToken: cancellationToken);

            // When Success is false, no invoice is yielded and the enumeration fails with the
            // server's ErrorMessage as the exception text.
            if (rpcInvoices.Success)
            {
                foreach (var inv in rpcInvoices.Invoices)
                {
                    if (JsonSerializer.Deserialize<InvoiceDto>(inv.SerializedInvoice, JsonSerializerOptions) is InvoiceDto invoice)
                    {
                        yield return invoice;
                    }
                }
            }
            else
                throw new Exception(rpcInvoices.ErrorMessage);
        }

        /// <summary>
        /// Unary call whose reply list is deserialized into void-update DTOs. Entries that
        /// deserialize to null are dropped.
        /// </summary>
        public async IAsyncEnumerable<InvoiceUpdateVoidDto> SetVoidInvoices(SetVoidInvoicesCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var invoices = Mapper.Map<SetVoidInvoicesRequest>(command);

            var rpcInvoices = await client.SetVoidInvoicesAsync(invoices, cancellationToken: cancellationToken);

            foreach (var inv in rpcInvoices.Invoices)
            {
                if (JsonSerializer.Deserialize<InvoiceUpdateVoidDto>(inv.SerializedInvoice, JsonSerializerOptions) is InvoiceUpdateVoidDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Same shape as SetVoidInvoices, but for register updates. Results are deserialized as
        /// InvoiceUpdateRegisterDto.
        /// </summary>
        public async IAsyncEnumerable<InvoiceUpdateRegisterDto> SetRegisterInvoices(SetRegisterInvoicesCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var invoices = Mapper.Map<SetRegisterInvoicesRequest>(command);

            var rpcInvoices = await client.SetRegisterInvoicesAsync(invoices, cancellationToken: cancellationToken);

            foreach (var inv in rpcInvoices.Invoices)
            {
                if (JsonSerializer.Deserialize<InvoiceUpdateRegisterDto>(inv.SerializedInvoice, JsonSerializerOptions) is InvoiceUpdateRegisterDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Unlike the other update methods, this one checks Success before yielding anything. On
        /// failure the caller gets an exception and no DTOs.
        /// </summary>
        public async IAsyncEnumerable<InvoiceUpdateFiscalizationDto> SetFiscalizationInvoices(SetFiscalizationInvoicesCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var invoices = Mapper.Map<SetFiscalizationInvoicesRequest>(command);

            var rpcInvoices = await client.SetFiscalizationInvoicesAsync(invoices, cancellationToken: cancellationToken);
            // A blank or whitespace-only ErrorMessage is replaced with a fixed message, so the
            // exception text is never empty.
            if (!rpcInvoices.Success)
                throw new Exception(string.IsNullOrWhiteSpace(rpcInvoices.ErrorMessage)
                    ? "Error synchronizing fiscalization data"
                    : rpcInvoices.ErrorMessage);

            foreach (var inv in rpcInvoices.Invoices)
            {
                if (JsonSerializer.Deserialize<InvoiceUpdateFiscalizationDto>(inv.SerializedInvoice, JsonSerializerOptions) is InvoiceUpdateFiscalizationDto invoice)
                {
                    yield return invoice;
                }
            }
        }
        /// <summary>
        /// Lookup keys are copied field by field into the proto request. The server streams back
        /// the entries it reports as missing fiscalization, copied back the same way.
        /// </summary>
        public async IAsyncEnumerable<InvoiceFiscalizationLookupDto> GetMissingFiscalizationInvoices(GetMissingFiscalizationInvoicesQuery query,
    [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var rpcQuery = new GetMissingFiscalizationInvoicesRequest();
            // query.Invoices is enumerated directly, so it must not be null.
            foreach (var inv in query.Invoices)
            {
                rpcQuery.Invoices.Add(new InvoiceFiscalizationLookup
                {
                    Id = inv.Id,
                    InternalInvoiceNumber = inv.InternalInvoiceNumber,
                    Year = inv.Year,
                    InvoiceNumber = inv.InvoiceNumber,
                    BusinessPremiseId = inv.BusinessPremiseId,
                    ElectronicDeviceId = inv.ElectronicDeviceId
                });
            }
            using var call = client.GetMissingFiscalizationInvoices(rpcQuery, cancellationToken: cancellationToken);

            // Each streamed item becomes a new DTO with the same six fields. Nothing is filtered
            // here.
            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                var item = call.ResponseStream.Current;
                yield return new InvoiceFiscalizationLookupDto
                {
                    Id = item.Id,
                    InternalInvoiceNumber = item.InternalInvoiceNumber,
                    Year = item.Year,
                    InvoiceNumber = item.InvoiceNumber,
                    BusinessPremiseId = item.BusinessPremiseId,
                    ElectronicDeviceId = item.ElectronicDeviceId
                };
            }
        }
        /// <summary>
        /// Maps the command to the same SetInvoicesRequest type used by SetInvoices, but calls the
        /// payment endpoint. The results are full InvoiceDto objects.
        /// </summary>
        public async IAsyncEnumerable<InvoiceDto> SetPaymentInvoices(SetPaymentInvoicesCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var invoices = Mapper.Map<SetInvoicesRequest>(command);


            var rpcInvoices = await client.SetPaymentInvoicesAsync(invoices, cancellationToken: cancellationToken);

            foreach (var inv in rpcInvoices.Invoices)
            {
                if (JsonSerializer.Deserialize<InvoiceDto>(inv.SerializedInvoice, JsonSerializerOptions) is InvoiceDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Builds the request by hand and does not use AutoMapper. Each invoice becomes one proto
        /// Invoice whose SerializedInvoice is its JSON form.
        /// </summary>
        public async IAsyncEnumerable<InvoiceUpdatePrintCopyDto> SetPrintCopyInvoices(SetPrintCopyInvoicesCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            // RequestInvoiceNumber is set to true on this request. SetTechnicalCorrection sets the
            // same flag.
            var invoices = new SetInvoicesRequest() { RequestInvoiceNumber = true };

            // A null Invoices list still sends a request, just one with no invoices in it.
            foreach (var item in command.Invoices ?? [])
            {
                invoices.Invoice.Add(new miteRen.gRPC.Protos.Invoice() { SerializedInvoice = JsonSerializer.Serialize(item, (JsonSerializerOptions?)null) });
            }

            var rpcInvoices = await client.SetPrintCopyInvoicesAsync(invoices, cancellationToken: cancellationToken);

            foreach (var inv in rpcInvoices.Invoices)
            {
                if (JsonSerializer.Deserialize<InvoiceUpdatePrintCopyDto>(inv.SerializedInvoice, JsonSerializerOptions) is InvoiceUpdatePrintCopyDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Builds the request the same way as SetPrintCopyInvoices, but calls the
        /// technical-correction endpoint. Results are deserialized as full InvoiceDto objects.
        /// </summary>
        public async IAsyncEnumerable<InvoiceDto> SetTechnicalCorrection(SetTechnicalCorrectionCommand command, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var invoices = new SetInvoicesRequest() { RequestInvoiceNumber = true };

            foreach (var item in command.Invoices ?? [])
            {
                invoices.Invoice.Add(new miteRen.gRPC.Protos.Invoice() { SerializedInvoice = JsonSerializer.Serialize(item, (JsonSerializerOptions?)null) });
            }

            var rpcInvoices = await client.SetTechicalCorrectionAsync(invoices, cancellationToken: cancellationToken);

            foreach (var inv in rpcInvoices.Invoices)
            {
                if (JsonSerializer.Deserialize<InvoiceDto>(inv.SerializedInvoice, JsonSerializerOptions) is InvoiceDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Streams documents, reading each one's JSON from SerializedDocument rather than
        /// SerializedInvoice.
        /// </summary>
        public async IAsyncEnumerable<ItemCopyDocumentDto> GetItemCopyDocuments(GetItemCopyDocumentsQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var invoicesQuery = Mapper.Map<GetItemCopyDocumentsRequest>(query);

            using var call = client.GetItemCopyDocuments(invoicesQuery, cancellationToken: cancellationToken);

            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                if (JsonSerializer.Deserialize<ItemCopyDocumentDto>(call.ResponseStream.Current.SerializedDocument, JsonSerializerOptions) is ItemCopyDocumentDto idto)
                {
                    yield return idto;
                }
            }
        }

        /// <summary>
        /// Streams document items, reading each one's JSON from SerializedDocumentItem.
        /// </summary>
        public async IAsyncEnumerable<InvoiceItemDto> GetItemCopyDocumentItems(GetItemCopyDocumentItemsQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var invoicesQuery = Mapper.Map<GetItemCopyDocumentItemsRequest>(query);

            using var call = client.GetItemCopyDocumentItems(invoicesQuery, cancellationToken: cancellationToken);

            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                if (JsonSerializer.Deserialize<InvoiceItemDto>(call.ResponseStream.Current.SerializedDocumentItem, JsonSerializerOptions) is InvoiceItemDto idto)
                {
                    yield return idto;
                }
            }
        }

        /// <summary>
        /// Each connected-document reference is sent as a type, number and year triple. The reply
        /// is a stream of ItemCopyDocumentDto.
        /// </summary>
        public async IAsyncEnumerable<ItemCopyDocumentDto> GetConnectedDocuments(GetConnectedDocumentsQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var invoicesQuery = new GetConnectedDocumentsRequest();

            foreach (var doc in query.ConnectedDocuments)
            {
                // When DocumentType is null, 0 is sent. Otherwise the enum's integer value is
                // sent.
                invoicesQuery.ConnectedInvoiceData.Add(new ConnectedInvoiceData()
                {
                    DocumentType = (int?)doc.DocumentType ?? 0,
                    Number = doc.Number,
                    Year = doc.Year,
                });
            }
            using var call = client.GetConnectedDocuments(invoicesQuery, cancellationToken: cancellationToken);

            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                if (JsonSerializer.Deserialize<ItemCopyDocumentDto>(call.ResponseStream.Current.SerializedDocument, JsonSerializerOptions) is ItemCopyDocumentDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Mapped to the same GetInvoiceRequest as GetInvoices, but sent to the search endpoint.
        /// Null payloads are skipped in the same way.
        /// </summary>
        public async IAsyncEnumerable<InvoiceDto> SearchInvoices(SearchInvoicesQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);

            var invQuery = Mapper.Map<GetInvoiceRequest>(query);

            using var call = client.SearchInvoices(invQuery, cancellationToken: cancellationToken);

            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                if (JsonSerializer.Deserialize<InvoiceDto>(call.ResponseStream.Current.SerializedInvoice, JsonSerializerOptions) is InvoiceDto invoice)
                {
                    yield return invoice;
                }
            }
        }

        /// <summary>
        /// Unary read of a single invoice. Returns null when there is no reply or the payload
        /// deserializes to null.
        /// </summary>
        public async Task<InvoiceDto?> GetInvoice(GetInvoiceQuery query, CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);

            var invQuery = Mapper.Map<GetFullInvoiceRequest>(query);

            var rpcInvoice = await client.GetInvoiceAsync(invQuery, cancellationToken: cancellationToken);

            // Both checks fall through to the null return below, so a caller cannot tell a missing
            // reply from a null payload.
            if (rpcInvoice != null)
            {
                if (JsonSerializer.Deserialize<InvoiceDto>(rpcInvoice.SerializedInvoice, JsonSerializerOptions) is InvoiceDto invoice)
                {
                    return invoice;
                }
            }
            return null;
        }

        /// <summary>
        /// Three outcomes are possible. A successful reply mapped to a DTO gives Success. An
        /// unsuccessful reply gives Failure with the server's message. A null reply, or a mapping
        /// that yields null, falls through to the fixed failure at the end.
        /// </summary>
        public async Task<Result<LoyalityPointsDto>> SetLoyalityPoints(SetLoyalityPointsCommand command, CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var invQuery = Mapper.Map<SetLoyalityPointsRequest>(command);

            var loyaltyPointsResult = await client.SetLoyalityPointsAsync(invQuery, cancellationToken: cancellationToken);
            if (loyaltyPointsResult != null)
            {
                if (loyaltyPointsResult.Success)
                {
                    if (Mapper.Map<LoyalityPointsDto>(loyaltyPointsResult) is LoyalityPointsDto loyaltyPoints)
                    {
                        return Result<LoyalityPointsDto>.Success(loyaltyPoints);
                    }
                }
                else
                {
                    return Result<LoyalityPointsDto>.Failure(loyaltyPointsResult.ErrorMessage);
                }


            }
            // Reached when the reply is null, or when a successful reply maps to null.
            return Result<LoyalityPointsDto>.Failure("No loyality points info!");
        }

        /// <summary>
        /// Sends only a start date and streams back a summary per invoice: number, year and payment
        /// count.
        /// </summary>
        public async IAsyncEnumerable<InvoiceInfoDto> GetInvoicesInfo(GetInvoicesInfoQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);

            // DateFrom is converted to universal time before the Timestamp conversion. Its Seconds
            // and Nanos are then copied into a new Timestamp.
            var invQuery = new GetInvoicesInfoRequest() { DateFrom = new Timestamp() { Seconds = query.DateFrom.ToUniversalTime().ToTimestamp().Seconds, Nanos = query.DateFrom.ToUniversalTime().ToTimestamp().Nanos } };

            using var call = client.GetInvoicesInfo(invQuery, cancellationToken: cancellationToken);

            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                // Each streamed item is copied into a new DTO. There is no JSON step here.
                var info = new InvoiceInfoDto()
                {
                    InvoiceNumber = call.ResponseStream.Current.InvoiceNumber,
                    Year = call.ResponseStream.Current.Year,
                    PaymentCount = call.ResponseStream.Current.PaymentCount
                };
                yield return info;
            }
        }

        /// <summary>
        /// Returns a Result instead of throwing for a validation outcome. A failure carries the
        /// server's ValidationError text.
        /// </summary>
        public async Task<Result> ValidateInvoice(ValidateInvoiceQuery query, CancellationToken cancellationToken = default)
        {
            // The null check runs before PrepareClient, so a missing invoice never produces a
            // server call.
            if (query.Invoice == null)
            {
                return Result.Failure("No invoice!");
            }

            var client = PrepareClient(query);
            // The invoice is sent as JSON with default serializer settings, matching the
            // serializing calls in the other methods.
            var request = new ValidateInvoiceRequest { SerializedDocument = JsonSerializer.Serialize(query.Invoice, (JsonSerializerOptions)null) };

            var rpcValidation = await client.ValidateInvoiceAsync(request, cancellationToken: cancellationToken);

            // Only IsValid decides the outcome. ValidationError is read only when IsValid is
            // false.
            return rpcValidation.IsValid ? Result.Success() : Result.Failure(rpcValidation.ValidationError);
        }
    }
}

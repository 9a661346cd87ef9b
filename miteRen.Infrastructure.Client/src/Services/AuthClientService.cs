/*
 * Sends authentication and device-management calls to a gRPC back end and converts the replies
 * into application DTOs. Each method first gets a client by passing its command or query to the
 * base class's PrepareClient. It then builds a request, either mapped with AutoMapper or created
 * directly, awaits the RPC and maps the reply back. Login, RegisterDevice, FixRegistration and
 * GetRegisteredDevice first check that their required IDs are present and return null without any
 * call if one is missing. SetClientVersion also asks a locally resolved invoice service for the
 * latest invoice number and sends it with the version.
 */
using AutoMapper;
using Grpc.Core;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Constants;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Auth.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services
{
    public class AuthClientService : BaseRpcClient<AuthRpc.AuthRpcClient>, IAuthClientService
    {

        /// <summary>
        /// The mapper and service provider are kept here, while the channel provider and version
        /// service are handed to the base class.
        /// </summary>
        public AuthClientService(IMapper mapper, GrpcChannelProvider channelProvider,
            IServiceProvider serviceProvider,
            IVersionService versionService) : base(channelProvider, versionService)
        {
            Mapper = mapper;
            ServiceProvider = serviceProvider;
        }

        public IMapper Mapper { get; }
        /// <summary>
        /// Unlike Mapper, this property has a public setter, so the provider used by
        /// SetClientVersion can be replaced after construction.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        public async Task<LoginDto> Login(GetLoginQuery query, CancellationToken cancellationToken = default)
        {
            // All four IDs must be non-null; if any one is null, the method returns null and makes
            // no RPC.
            if (query.ElectronicDeviceID != null &&
                query.BusinessPremiseID != null &&
                query.ClientID != null &&
                query.CompanyID != null)
            {
                var client = PrepareClient(query);
                var request = Mapper.Map<AuthLoginRequest>(query);

                // The call is attempted only in the Ready or Idle channel states. Connecting,
                // TransientFailure and Shutdown return a failed status instead of throwing an
                // exception.
                if (ConnectivityState == ConnectivityState.Ready || ConnectivityState == ConnectivityState.Idle)
                {
                    var response = await client.LoginAsync(request, cancellationToken: cancellationToken);

                    return Mapper.Map<LoginDto>(response);
                }
                else
                {
                    return new LoginDto
                    {
                        Status = new StatusDto
                        {
                            Success = false,
                            Message = "Server offline"
                        }
                    };
                }
            }
            else
            {
                return null;
            }
        }

        public async Task<RegisterDeviceDto> RegisterDevice(RegisterDeviceCommand command, CancellationToken cancellationToken = default)
        {
            // Only the server and client IDs are required. There is no connectivity check here, so
            // an unreachable server surfaces as an exception from the RPC.
            if (command.ServerID != null && command.ClientID != null)
            {
                var client = PrepareClient(command);
                var request = Mapper.Map<RegisterDeviceRequest>(command);
                var response = await client.RegisterDeviceAsync(request, cancellationToken: cancellationToken);
                return Mapper.Map<RegisterDeviceDto>(response);
            }
            else
            {
                return null;
            }
        }

        public async Task<RegisterDeviceDto> FixRegistration(FixRegistrationCommand request, CancellationToken cancellationToken)
        {
            // All five IDs must be non-null. The reply is mapped to the same RegisterDeviceDto
            // type that RegisterDevice returns.
            if (request.ServerID != null && request.ClientID != null
                && request.CompanyId != null && request.BusinessPremiseId != null && request.ElectronicDeviceId != null)
            {
                var client = PrepareClient(request);
                var deviceRequest = Mapper.Map<FixRegistrationRequest>(request);
                var response = await client.FixRegistrationAsync(deviceRequest, cancellationToken: cancellationToken);
                return Mapper.Map<RegisterDeviceDto>(response);
            }
            else
            {
                return null;
            }
        }

        public async Task<LicenseDto> SetLicenseDate(SetLicenseDateCommand command, CancellationToken cancellationToken = default)
        {
            // The command is used only to select the client; the request sent is an empty
            // CheckLicenseRequest.
            var client = PrepareClient(command);
            var licenseRequest = new CheckLicenseRequest();
            var licenseResponse = await client.CheckLicenseAsync(licenseRequest, cancellationToken: cancellationToken);
            return Mapper.Map<LicenseDto>(licenseResponse);
        }

        public async Task<bool> SetClientVersion(SetClientVersionCommand command, CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(command);
            var request = new SetClientVersionRequest
            {
                Version = command.Version,
                ClientId = command.ClientId,
                ServerId = command.ServerId
            };

            // The year comes from the local machine clock, not from GetServerTime.
            var currentYear = DateTime.Now.Year;

            GetInvoiceNumberQuery queryParam = new GetInvoiceNumberQuery()
            {
                Year = currentYear,
                BusinessPremiseID = command.BusinessPremiseID,
                ElectronicDeviceID = command.ElectronicDeviceID,
                IncludeDraft = false
            };
            // The invoice service is resolved on every call; GetRequiredService throws if it is
            // not registered.
            IInvoiceService _invoiceService = ServiceProvider.GetRequiredService<IInvoiceService>();
            InvoiceNumberDto result = await _invoiceService.GetInvoiceNumber(queryParam, cancellationToken);
            // A zero number for the current year triggers one retry for the previous year. For
            // example, year Y with number 0 queries Y-1 instead; if that also gives 0, then 0 is
            // sent with Y-1.
            if (result.CurrentInvoiceNumber == 0)
            {
                // The prefix decrement changes currentYear itself, so LastInvoiceYear below
                // reports the year whose number was actually sent.
                queryParam.Year = --currentYear;
                result = await _invoiceService.GetInvoiceNumber(queryParam, cancellationToken);
            }


            request.LastInvoiceYear = currentYear;
            // The number is sent to the back end as text.
            request.LastInvoceNumber = result.CurrentInvoiceNumber.ToString();

            var response = await client.SetClientVersionAsync(request, cancellationToken: cancellationToken);
            // A failed RPC surfaces as an exception; false means the back end did not set the version.
            return response.Success;
        }

        public async Task<RegisterDeviceDto> GetRegisteredDevice(GetRegisteredDeviceQuery request, CancellationToken cancellationToken = default)
        {
            // This uses the same five-ID guard as FixRegistration; if any ID is missing, the
            // method returns null and makes no RPC.
            if (request.ServerID != null
                && request.ClientID != null
                && request.CompanyId != null && request.BusinessPremiseId != null && request.ElectronicDeviceId != null)
            {
                var client = PrepareClient(request);
                var deviceRequest = Mapper.Map<GetRegisteredDeviceRequest>(request);
                var response = await client.GetRegisteredDeviceAsync(deviceRequest, cancellationToken: cancellationToken);
                return Mapper.Map<RegisterDeviceDto>(response);
            }
            else
                return null;
        }

        /// <summary>
        /// The back end's current time, mapped to local time by the auth profile.
        /// </summary>
        public async Task<ServerTimeDto> GetServerTime(GetServerTimeQuery query, CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var response = await client.GetServerTimeAsync(new GetServerTimeRequest(), cancellationToken: cancellationToken);
            return Mapper.Map<ServerTimeDto>(response);
        }

        public async Task<bool> GetCompatibilityInfo(GetCompatibilityQuery query, CancellationToken cancellationToken = default)
        {
            var client = PrepareClient(query);
            var compCode = new GetCompatibilityRequest();
            var compCodeResponse = await client.GetCompatibilityAsync(compCode, cancellationToken: cancellationToken);
            // A null reply counts as incompatible rather than raising an exception.
            if (compCodeResponse is not null)
                return compCodeResponse.Compatible;
            else
                return false;
        }
    }
}

/*
 * A MediatR request, handled by SetClientVersionCommandHandler, whose whole object goes to the
 * device configuration service, which sets the client version; the handler wraps the service's
 * boolean answer in a Result.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands
{
    /// <summary>
    /// Sent with authorization; Version and ClientId default to empty strings.
    /// </summary>
    public class SetClientVersionCommand : AuthorizedRpcBase, IRequest<Result<bool>>
    {
        /// <summary>
        /// Nothing here checks these codes, so empty strings are passed on as they are.
        /// </summary>
        public string CompanyID { get; set; } = string.Empty;
        public string BusinessPremiseID { get; set; } = string.Empty;
        public string ElectronicDeviceID { get; set; } = string.Empty;
        public string Version { get; set; } = "";
        public string ClientId { get; set; } = "";
        public string ServerId { get; set; } = "";
    }
}

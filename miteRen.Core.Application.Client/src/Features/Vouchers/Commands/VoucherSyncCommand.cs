/*
 * Sends vouchers sold on this client to IVoucherService for synchronization, using a fresh DI
 * scope for each command. The service's boolean becomes the value of a successful Result. Every
 * exception, including failure to resolve the service, is turned into a failed Result carrying
 * only the exception message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Vouchers.Commands;

public class VoucherSyncCommand : AuthorizedRpcBase, IRequest<Result<bool>>
{
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<VoucherDto> SoldVouchers { get; set; } = new();
}

public class VoucherSyncCommandHandler : IRequestHandler<VoucherSyncCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public VoucherSyncCommandHandler(
        IServiceScopeFactory serviceScopeFactory
        )
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<Result<bool>> Handle(VoucherSyncCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var voucherService = scope.ServiceProvider.GetRequiredService<IVoucherService>();
            var isSyncDone = await voucherService.SynchronizeVouchers(request, cancellationToken);

            return await Result<bool>.SuccessAsync(isSyncDone);

        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }

    }
}

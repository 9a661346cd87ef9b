/*
 * Calls the auth client service's Login and sorts the reply into a Result by case. A null reply
 * fails with "Result is empty!", and a reply whose Status reports failure fails with that status
 * message. Any other reply succeeds. An exception becomes a failure that uses the inner
 * exception's message when one exists.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Queries;

public class GetLoginQueryHandler(IAuthClientService authService) : IRequestHandler<GetLoginQuery, Result<LoginDto>>
{
    public IAuthClientService AuthClientService { get; } = authService;

    public async Task<Result<LoginDto>> Handle(GetLoginQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var res = await AuthClientService.Login(request, cancellationToken);
            if (res != null)
            {
                if (res.Status != null)
                {
                    if (res.Status.Success)
                    {
                        return await Result<LoginDto>.SuccessAsync(res);
                    }
                    else
                    {
                        return await Result<LoginDto>.FailureAsync(res.Status.Message);
                    }
                }
                else
                {
                    // A reply with no Status counts as a success, so a missing status never blocks
                    // login here.
                    return await Result<LoginDto>.SuccessAsync(res);
                }
            }
            else
            {
                return await Result<LoginDto>.FailureAsync("Result is empty!");
            }
        }
        catch (Exception ex)
        {
            return await Result<LoginDto>.FailureAsync(ex.InnerException?.Message ?? ex.Message);
        }
    }
}

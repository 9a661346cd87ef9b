/*
 * Runs MediatR request handling through a fixed template. Subclass work happens in HandleRequest.
 * Any exception, including one raised here for server sync errors, is turned into the response
 * that HandleExceptionResult supplies. After a successful call, an IResult that carries a
 * non-empty sync-error list under CodeTableDto.SyncErrors is rethrown as
 * DataTableSyncOnServerException, so it flows through the same catch. In the catch, an IResult
 * fallback gets its errors replaced by one entry, and the exception's type name and message are
 * stored under the keys from IBaseRpcHandler.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;
using miteRen.Core.Domain.Client.Exceptions;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.RPC;

/// <summary>
/// Handle is not virtual. Subclasses customise behaviour only by overriding HandleRequest and
/// HandleExceptionResult.
/// </summary>
public abstract class BaseRpcHandler<TRequest, TResponse> : IRequestHandler<TRequest, TResponse>, IBaseRpcHandler
    where TRequest : IRequest<TResponse>
{

    /// <summary>
    /// With a null or empty message the error list is left exactly as HandleExceptionResult built
    /// it; otherwise all earlier errors are dropped for this single entry.
    /// </summary>
    private void ClearAndAddErrorMessage(IResult res, string errorMessage, Exception exception)
    {
        if (!string.IsNullOrEmpty(errorMessage))
        {
            res.Errors.Clear();
            res.Errors.Add(new (){Error = errorMessage, Exception = exception});
        }
    }

    public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken)
    {
        try
        {
            var response = await HandleRequest(request, cancellationToken);

            // Only responses that implement IResult and carry the sync-errors parameter are
            // inspected; any other response is returned untouched.
            if (response is IResult res && res.ParamExist(CodeTableDto.SyncErrors))
                {
                // The cast requires the parameter to hold a List<ServerSyncExceptionDto>. Another
                // type throws InvalidCastException, which the catch below handles as a generic
                // Exception.
                var serverErrors = (List<ServerSyncExceptionDto>)res.GetParam(CodeTableDto.SyncErrors);
                if (serverErrors != null && serverErrors.Any())
                {
                    // Thrown inside the try on purpose, so the catch converts it like any other
                    // failure. IsFatal is true if at least one server error is marked fatal.
                    throw new DataTableSyncOnServerException()
                    {
                        IsFatal = serverErrors.Any(f => f.FatalError),
                        ServerMessage = res.ErrorLines,
                        ServerErrorMessages = serverErrors
                    };
                }
            }
            return response;

        }
        catch (Exception ex)
        {
            // The base HandleExceptionResult returns default(TResponse). For a reference type that
            // is null, so the IResult block is skipped and null is returned.
            var result = await HandleExceptionResult(ex, request, cancellationToken);

            if (result is IResult res)
            {

                // The specific types are tested before the generic branch. Login and sync failures
                // report ServerMessage instead of Exception.Message.
                if (ex is LoginToServerException loginEx)
                {
                    ClearAndAddErrorMessage(res, loginEx?.ServerMessage, ex);
                    res.AddParam(IBaseRpcHandler.CurrentExceptionNameKey, nameof(LoginToServerException));
                    res.AddParam(IBaseRpcHandler.CurrentExceptionMessageKey, loginEx?.ServerMessage);
                }
                else
                if (ex is DataTableSyncOnServerException dataEx)
                {
                    ClearAndAddErrorMessage(res, dataEx?.ServerMessage, ex);
                    res.AddParam(IBaseRpcHandler.CurrentExceptionNameKey, nameof(DataTableSyncOnServerException));
                    res.AddParam(IBaseRpcHandler.CurrentExceptionMessageKey, dataEx?.ServerMessage);
                    // Reattaches the per-item server errors so callers can read them from the
                    // failed result.
                    res.AddParam(CodeTableDto.SyncErrors, dataEx?.ServerErrorMessages);

                }
                else
                if (ex is NoInternetAccessException noInternetEx)
                {
                    ClearAndAddErrorMessage(res, noInternetEx?.Message, ex);
                    res.AddParam(IBaseRpcHandler.CurrentExceptionNameKey, nameof(NoInternetAccessException));
                    res.AddParam(IBaseRpcHandler.CurrentExceptionMessageKey, noInternetEx?.Message);
                }
                else
                {
                    ClearAndAddErrorMessage(res, ex.Message, ex);
                    res.AddParam(IBaseRpcHandler.CurrentExceptionNameKey, nameof(Exception));
                    res.AddParam(IBaseRpcHandler.CurrentExceptionMessageKey, ex.Message);
                }
            }
            return result;

        }

    }

    /// <summary>
    /// The default returns default(TResponse) without doing any work.
    /// </summary>
    protected virtual async Task<TResponse> HandleRequest(TRequest request, CancellationToken cancellationToken)
    {
        return await Task.FromResult<TResponse>(default(TResponse));
    }

    protected virtual async Task<TResponse> HandleExceptionResult(Exception ex, TRequest request, CancellationToken cancellationToken)
    {
        return await Task.FromResult<TResponse>(default(TResponse));
    }

}

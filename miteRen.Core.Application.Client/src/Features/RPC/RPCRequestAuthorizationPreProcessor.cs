/*
 * Before any request derived from AuthorizedRpcBase reaches its handler, MediatR runs Process.
 * Process logs the request, then signs in to the server with a GetLoginQuery built from the
 * current POS device, unless the request already has both a URL and an Authorization header. The
 * API key from the login becomes a bearer header, followed by localization and cashier headers,
 * and the request's URL is set to the device URL. Failed logins are turned into
 * NoInternetAccessException or LoginToServerException by checking the returned error lines for
 * known messages.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.Auth.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Logger.Interfaces;
using GeneratedLocalization.miteRen.Common.Localization;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR.Pipeline;

namespace miteRen.Core.Application.Client.Features.RPC
{
    /// <summary>
    /// Ensures Login authorization token for the called controler
    /// </summary>
    public class RPCRequestAuthorizationPreProcessor<T> : IRequestPreProcessor<T> where T : AuthorizedRpcBase
    {
        /// <summary>
        /// All dependencies are stored without checks here; Process checks Mediator and AppContext
        /// itself before it uses them.
        /// </summary>
        public RPCRequestAuthorizationPreProcessor(IPosAppContext appContext, MediatR.IMediator mediator, CommonLocalizer loc, ILogger logger, IRegisterLoginService loginService)
        {
            AppContext = appContext;
            Mediator = mediator;
            this.loc = loc;
            Logger = logger;
            LoginService = loginService;
        }

        public IPosAppContext AppContext { get; }
        public MediatR.IMediator Mediator { get; }

        private readonly CommonLocalizer loc;
        private readonly ILogger Logger;
        private readonly IRegisterLoginService LoginService;

        public async Task Process(T request, CancellationToken cancellationToken)
        {
            // Every request is logged first, including those that skip login below; a null type
            // name or ToString result is logged as an empty string.
            Logger.AddToLog(request.GetType().FullName ?? string.Empty, request.ToString() ?? string.Empty, miteRen.Common.Enumerations.LogType.Info);

            // Both conditions must hold to skip login: a request with an Authorization header but
            // no URL still logs in, and the header and URL are then added again.
            if (!string.IsNullOrEmpty(request.Url) && request.Headers.ContainsKey("Authorization"))
            {
                await System.Threading.Tasks.Task.CompletedTask;
                return;
            }

            if (Mediator == null)
                throw new Exception("Mediator is null!");
            if (AppContext == null)
                throw new Exception("AppContext is null!");
            if (AppContext.CurrentPosDevice == null)
                throw new Exception("AppContext.CurrentPosDevice is null!");

            // The client ID is awaited before the device URL is checked, so a missing URL is
            // reported only after this call returns.
            var clientID = await AppContext.GetClientId();
            string? url = AppContext.CurrentPosDevice.Url;
            if (string.IsNullOrEmpty(url))
                throw new Exception("AppContext URL is null!");

            var getLoginQuery = new GetLoginQuery()
            {
                BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
                ClientID = clientID,
                CompanyID = AppContext.CurrentPosDevice.CompanyID,
                ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID,
                Url = url
            };

            // The login gets its own 2500 ms timeout and is not linked to the caller's
            // cancellationToken, so cancelling the pipeline does not stop a login already running.
            var cancel = new CancellationTokenSource(2500);

            var loginResult = await Mediator.Send(getLoginQuery, cancel.Token);

            // The checks below run in order and the first match decides the exception: connection
            // failures become NoInternetAccessException, and the device-not-found server message
            // becomes LoginToServerException.
            if (loginResult == null || !loginResult.Succeeded || loginResult.Data == null)
            {
                if (loginResult != null && loginResult.ErrorLines.Contains("Error connecting to subchannel."))
                {
                    throw new NoInternetAccessException(loc.GetExceptionConnectionToServerException());
                }
                if (loginResult != null && (loginResult.ErrorLines.Contains("No connection could be made because the target machine actively refused it.") ||
                    loginResult.ErrorLines.Contains("Server offline")))
                {
                    throw new NoInternetAccessException(
                    loc.GetExceptionConnectionToServerException());
                }
                if (loginResult != null && loginResult.ErrorLines.Contains("A connection could not be established within the configured ConnectTimeout."))
                {
                    throw new NoInternetAccessException(
                    loc.GetExceptionConnectionTimeoutException());
                }
                // This server message means the server could not match the sales point, so it is
                // reported as a login failure and not as a connection problem.
                if (loginResult != null && loginResult.ErrorLines.Contains("Ne najdem prodajnega mesta!"))
                {
                    throw new LoginToServerException(
                    loc.GetExceptionLoginToServerException());
                }
                // Any other failure is still treated as a connection problem, carrying either the
                // raw error lines or "No login result" when the mediator returned null.
                throw new NoInternetAccessException(
                    loginResult == null ? "No login result" : loginResult.ErrorLines);
            }

            // A login that succeeded but returned no API key still fails. The server's status
            // message is used when the status reports failure; otherwise the generic localized
            // login message is used.
            var apikey = loginResult.Data.APIKey;
            if (string.IsNullOrEmpty(apikey))
            {
                if (loginResult.Data.Status != null && 
                    !loginResult.Data.Status.Success)
                {
                    throw new LoginToServerException()
                    {
                        ServerMessage = loginResult.Data.Status?.Message
                    };
                }
                throw new LoginToServerException()
                {
                    ServerMessage = loc.GetExceptionLoginToServerException()
                };
            }

            // Headers are added only after a key is known; the cashier ID is null when
            // LoginService has no current cashier.
            request.AddBearerAuthorizationHeader(apikey);
            request.AddLocalizationHeader();

            request.AddCashierHeader(LoginService.CurrentCashier?.Id);

            // The device URL overwrites the request's URL, so the call goes to the same server
            // that issued the key.
            request.Url = url;

            await System.Threading.Tasks.Task.CompletedTask;
        }
    }
}

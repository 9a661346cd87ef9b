/*
 * Keeps a POS register's setup and login state in static fields, so every instance of the service
 * shares one state and one current cashier. RequestState and SkipPrinterFix send certificate,
 * printer and app-context checks through the mediator and pick the next RegisterState from the
 * results and the previous state. RequestWizardStep maps the same certificate and printer checks
 * to a step number. Login and ChangeCashier run only in CashierContextRequired and share
 * ExecuteLogin, which stores the cashier, sets Ready and reports the client version. Logout and
 * GlobalLogout clear the cashier and return to CashierContextRequired.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Cashier;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.Certificate.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Interfaces;
using miteRen.Core.Domain.Client.Exceptions;


namespace miteRen.Infrastructure.Client.Services;

public class RegisterLoginService(IMediator mediator,
    IPosAppContext appContext, IVersionService versionService, ClientLocalizer loc, CommonLocalizer commonLoc) : IRegisterLoginService
{
    private readonly IVersionService _versionService = versionService;
    private readonly ClientLocalizer Loc = loc;
    private readonly CommonLocalizer CommonLoc = commonLoc;

    public IMediator Mediator { get; } = mediator;
    public IPosAppContext AppContext { get; } = appContext;

    //
    // Registration and Authorization for POSDevice
    //
    public async Task<(RegisterState state, string errorTitle, string errorMessage)> RequestState()
    {
        try
        {
            // The certificate query starts before the printer checks so both run concurrently; it
            // is awaited only once the printer results are in.
            var certTask = Mediator.Send(new IsCertificateSetAndValidQuery());

            string errorTitle = string.Empty, errorMessage = string.Empty;
            bool hasPrinter = true, hasPrinterError = false;

            try
            {
                // Both printer queries run at once; if either throws, Task.WhenAll rethrows and a
                // catch below records a printer error instead of the results.
                var results = await Task.WhenAll(
                    Mediator.Send(new HasPrinterQuery()),
                    Mediator.Send(new HasInvalidPrinterQuery())); 
                hasPrinter = results[0];
                hasPrinterError = results[1];
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // A Win32 error from printing gets its own localized title; the flag it sets leads
                // to PrinterFix below unless the register is already Ready.
                errorTitle = Loc.GetExceptionPrintWin32ExceptionTitle();
                errorMessage = Loc.GetExceptionPrintWin32ExceptionError();
                hasPrinterError = true;
            }
            catch (Exception ex)
            {
                errorTitle = CommonLoc.GetCommonTextError();
                errorMessage = ex.Message;
                hasPrinterError = true;
            }

            var hasPrintersQuery = new HasPrintersQuery();

            var cert = await certTask;

            // No valid certificate, or no printer without any printer error, means setup is
            // unfinished. Example: valid certificate, hasPrinter false, hasPrinterError false
            // leads to SetupWizard.
            if (cert == null || !cert.IsSet || !cert.IsValid || (!hasPrinter && !hasPrinterError))
            {
                _currentState = RegisterState.SetupWizard;
            }
            else if (hasPrinterError && _currentState != RegisterState.Ready) 
            {
                _currentState = RegisterState.PrinterFix;
            }
            else
            {
                // The HasPrintersQuery is sent only when leaving the setup wizard with a valid
                // certificate; otherwise postPrinter stays false.
                bool postPrinter = _currentState == RegisterState.SetupWizard && cert.IsSet && cert.IsValid;
                if (postPrinter)
                    postPrinter = await Mediator.Send(hasPrintersQuery);
                // If no branch below matches, for example Ready with a context present, the state
                // is left unchanged.
                if (postPrinter && AppContext.HasContext)
                {
                    _currentState = RegisterState.CashierContextRequired;
                }
                else if ((_currentState == RegisterState.DeviceContextRequired ||
                    _currentState == RegisterState.SetupWizard ||
                    _currentState == RegisterState.PrinterFix) &&
                    AppContext.HasContext)
                {
                    _currentState = RegisterState.CashierContextRequired;
                }
                else if (!AppContext.HasContext)
                {
                    _currentState = RegisterState.DeviceContextRequired;
                }
            }
            return (_currentState, errorTitle, errorMessage);
        }
        catch (Exception ex)
        {
            // Errors outside the printer checks, such as a failing certificate query, return the
            // unchanged state with a generic error title.
            return (_currentState, CommonLoc.GetCommonTextError(), ex.Message);
        }
    }

    public async Task<RegisterState> SkipPrinterFix()
    {
        // While in PrinterFix with no printer reported, skipping is refused and the state stays
        // PrinterFix.
        if (_currentState == RegisterState.PrinterFix && !await Mediator.Send(new HasPrinterQuery()))
        {
            _currentState = RegisterState.PrinterFix;
            return _currentState;
        }
        var isCertSetAndValidQuery = new IsCertificateSetAndValidQuery();
        var certQueue = await Mediator.Send(isCertSetAndValidQuery);
        var hasPrintersQuery = new HasPrintersQuery();
        // The null-conditional checks make a null certificate result count as not set and not
        // valid.
        bool postPrinter = _currentState == RegisterState.SetupWizard && certQueue?.IsSet == true && certQueue?.IsValid == true;
        if (postPrinter)
            postPrinter = await Mediator.Send(hasPrintersQuery);
        if (postPrinter && AppContext.HasContext)
        {
            _currentState = RegisterState.CashierContextRequired;
        }
        else if ((_currentState == RegisterState.DeviceContextRequired ||
            _currentState == RegisterState.SetupWizard ||
            _currentState == RegisterState.PrinterFix) &&
            AppContext.HasContext)
        {
            _currentState = RegisterState.CashierContextRequired;
        }
        else if (!AppContext.HasContext)
        {
            _currentState = RegisterState.DeviceContextRequired;
        }

        return _currentState;
    }

    /// <summary>
    /// Returns 0 while the certificate is missing or invalid, 1 while no valid printer is found,
    /// and 2 once both checks pass.
    /// </summary>
    public async Task<int> RequestWizardStep()
    {
        var hasValidPrinterQuery = new HasValidPrinterQuery();

        var isCertSetAndValidQuery = new IsCertificateSetAndValidQuery();
        var certQueue = await Mediator.Send(isCertSetAndValidQuery);
        if (certQueue == null || !certQueue.IsSet || !certQueue.IsValid)
        {
            return 0;
        }

        if (!await Mediator.Send(hasValidPrinterQuery))
        {
            return 1;
        }

        return 2;
    }

    /// <summary>
    /// Static, so the cashier survives across service instances and is cleared only by Logout or
    /// GlobalLogout.
    /// </summary>
    static CashierDto? _currentCashier = null;

    public CashierDto? CurrentCashier => _currentCashier;

    static RegisterState _currentState = RegisterState.SetupWizard;
    /// <summary>
    /// Outside CashierContextRequired the login query is never sent and false is returned at once.
    /// </summary>
    public ValueTask<bool> Login(GetCashierQuery query)
    {
        if (_currentState != RegisterState.CashierContextRequired)
        {
            return ValueTask.FromResult(false);
        }

        return new ValueTask<bool>(ExecuteLogin(query));
    }

    public ValueTask<bool> ChangeCashier(GetCashierQuery query)
    {
        if (_currentState != RegisterState.CashierContextRequired)
        {
            return ValueTask.FromResult(false);
        }

        return new ValueTask<bool>(ExecuteLogin(query));
    }
    /// <summary>
    /// Unlike ChangeCashier, this path has no state check and runs the login in any state.
    /// </summary>
    public Task<bool> ChangeCashierOnInvoice(GetCashierQuery query)
    {
        return ExecuteLogin(query);
    }

    private async Task<bool> ExecuteLogin(GetCashierQuery query)
    {
        // ConfigureAwait(false) means the rest of the method, including AfterLoginAction, may run
        // off the caller's synchronization context.
        var result = await Mediator.Send(query)
                                   .ConfigureAwait(false);

        if (result.Succeeded && result.Data is not null)
        {
            _currentCashier = result.Data;
            _currentState = RegisterState.Ready;

            // The returned task is not awaited, so login goes on without waiting for the version
            // report.
            SetCurrentVersion();

            if (query.AfterLoginAction is not null)
            {
                // The callback runs after the state is Ready, and true is returned only once it
                // completes.
                await query.AfterLoginAction(_currentCashier);
            }
            return true;
        }
        return false;
    }

    private async Task<string> GetClientId()
    {
        var clientIdQuery = new GetClientIdQuery();
        var result = await Mediator.Send(clientIdQuery);

        if (!result.Succeeded)
        {
            // A failed client id lookup throws with the result's error lines; only
            // NoInternetAccessException is caught in SetCurrentVersion.
            throw new Exception(result.ErrorLines);
        }

        // A successful result with null data yields an empty client id.
        return result.Data ?? "";
    }

    private async Task SetCurrentVersion()
    {
        try
        {
            var query = new SetClientVersionCommand { Version = _versionService.GetCurrentVersion().ToString() };

            query.ClientId = await GetClientId();
            // Without a current POS device every device field is sent as an empty string.
            query.ServerId = AppContext.CurrentPosDevice?.ServerId ?? string.Empty;
            query.BusinessPremiseID = AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty;
            query.CompanyID = AppContext.CurrentPosDevice?.CompanyID ?? string.Empty;
            query.ElectronicDeviceID = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty;

            // A NoInternetAccessException is ignored so the version report does nothing when
            // offline.
            await Mediator.Send(query);
        }
        catch (NoInternetAccessException) { }
    }

    /// <summary>
    /// Static and unconditional: it resets the shared cashier and state from any state, unlike
    /// Logout.
    /// </summary>
    public static void GlobalLogout()
    {
        _currentCashier = null;
        _currentState = RegisterState.CashierContextRequired;
    }
    public bool Logout()
    {
        // Logout is allowed only from Ready; otherwise it returns false and leaves the cashier in
        // place.
        if (_currentState != RegisterState.Ready)
        {
            return false;
        }
        _currentCashier = null;
        _currentState = RegisterState.CashierContextRequired;
        return true;
    }
}

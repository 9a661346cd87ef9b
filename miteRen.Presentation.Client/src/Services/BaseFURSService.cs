/*
 * Base for clients that exchange fiscal messages with FURS: derived classes supply the transport
 * through EnsureClient and SendAsync, while this class picks test or live mode, checks
 * certificates, builds signed tokens and records errors. Ping posts an echo message, and
 * SendInvoice signs the wrapped invoice into a JWT whose header comes from the certificate, posts
 * it to /invoices, then parses the returned token for the unique invoice id. Most failures are
 * reported through ErrorCode and Message instead of exceptions. Both flows call EnsureClient
 * before SendAsync, and GetMessage reads Message once and clears it.
 */
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Services;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace miteRen.Presentation.Client.Services;

public abstract class BaseFURSService : IFURSService
{
    protected readonly IJWTService JWT;
    protected readonly ICertificateAliasProvider CertAlias;
    protected readonly ICertificateProvider CertProvider;
    protected readonly IPosAppContext Context;

    protected BaseFURSService(IJWTService jwt, ICertificateAliasProvider certAlias, ICertificateProvider certProvider, IPosAppContext context)
    {
        JWT = jwt;
        CertAlias = certAlias;
        CertProvider = certProvider;
        Context = context;
    }

    protected const string FURSTESTURL = "https://blagajne-test.fu.gov.si:9002/v1/cash_registers";
    protected const string FURSURL = "https://blagajne.fu.gov.si:9003/v1/cash_registers";

    protected bool _test;

    /// <summary>
    /// The setter calls OnTestModeChanged only on a real change, so setting true twice in a row
    /// notifies derived classes once.
    /// </summary>
    public bool Test
    {
        get => _test;
        set
        {
            if (_test != value)
            {
                _test = value;
                OnTestModeChanged();
            }
        }
    }

    /// <summary>
    /// The chosen constant is passed through FiscalAddressSettings.FURS, and that call's result,
    /// not the raw constant, is the base address.
    /// </summary>
    protected string CurrentBaseUrl => miteRen.Infrastructure.Client.Helpers.FiscalAddressSettings.FURS(Test ? FURSTESTURL : FURSURL);

    public string ErrorCode { get; protected set; }
    public string Message { get; protected set; }
    public bool IgnorirajNapakeStrezniskegaCertifikata { get; set; }

    /// <summary>
    /// Drops the space after each comma, so "CN=A, O=B" becomes "CN=A,O=B".
    /// </summary>
    protected static string FormatDN(X500DistinguishedName name)
    {
        return name.Name.Replace(", ", ",");
    }

    protected abstract Task EnsureClient();
    protected abstract Task<FursResponse> SendAsync(string relativeUrl, string jsonBody);
    protected abstract void OnTestModeChanged();
    public abstract void ResetClient();

    /// <summary>
    /// Ping switches to test mode when the current device's VAT number is in this list.
    /// </summary>
    public static readonly string[] TestTaxNumbers =
    [
        "10546723",
        "10547053",
        "10547860",
        "10112740"
    ];

    /// <summary>
    /// The certificate's hex serial string is parsed into a long, e.g. "1A" gives 26; more than 16
    /// hex digits throws OverflowException.
    /// </summary>
    public static TokenHeader GetTokenHeader(X509Certificate2 cert)
    {
        return new TokenHeader
        {
            SubjectName = FormatDN(cert.SubjectName),
            IssuerName = FormatDN(cert.IssuerName),
            Serial = long.Parse(cert.SerialNumber, System.Globalization.NumberStyles.HexNumber)
        };
    }

    public InvoiceRequest NewInvoiceRequest(bool salesBook = false)
    {
        return new InvoiceRequest(salesBook);
    }

    /// <summary>
    /// Tests whether the connection can be made and messages can be exchanged on the current test state
    /// </summary>
    /// <returns>True if successful, false if something went wrong</returns>
    public virtual async Task<bool> Ping()
    {
        try
        {
            ErrorCode = "";
            Message = "";

            // This throw is caught by the outer handler below, so Ping returns false with code
            // #998 instead of throwing.
            if (Context.CurrentPosDevice is null)
            {
                throw new Exception("Context is required for fiscalization!");
            }

            // Test mode is only ever switched on here, never back off.
            if (TestTaxNumbers.Contains(Context.CurrentPosDevice.VATNumber)) { Test = true; }

            // Runs outside the inner try, so a failure here gets the outer handler's message.
            await EnsureClient();

            try
            {
                var jsonBody = JsonSerializer.Serialize(new { message = "furs" });
                var response = await SendAsync("/echo", jsonBody);

                // A failed exchange copies the transport's status code and error text.
                if (!response.IsSuccessful)
                {
                    ErrorCode = response.StatusCode;
                    Message = response.ErrorMessage;
                    return false;
                }

                Message = response.Content;
                return true;
            }
            catch (Exception e)
            {
                ErrorCode = "#998";
                Message = "Napaka pri dostopu do FURS strežnika:\n" + e;
                return false;
            }
        }
        catch (Exception e)
        {
            ErrorCode = "#998";
            Message = "Napaka pri pošiljanju zahteve na FURS strežnik:\n" + e;
            return false;
        }
    }

    public async Task<InvResp> SendInvoice(InvoiceRequestWrapper invoiceRequestWrapper, bool forceFail = false)
    {
        var vResp = new InvResp();

        // Cleared first so a successful send never reports an earlier failure.
        ErrorCode = "";
        Message = "";

        // The alias in the request and the current alias must both be non-empty and equal; these
        // checks throw instead of setting ErrorCode.
        if (string.IsNullOrEmpty(invoiceRequestWrapper.InvoiceRequest.CertAlias) || string.IsNullOrEmpty(CertAlias.GetFURSCertificateAlias()))
        {
            throw new InvalidOperationException("FURS certifikat ni določen");
        }

        if (invoiceRequestWrapper.InvoiceRequest.CertAlias != CertAlias.GetFURSCertificateAlias())
        {
            throw new InvalidOperationException("FURS certifikat v zahtevi je različen od trenutno določenega");
        }

        // Copied before any error return, so every later return of vResp keeps the ProtectedId.
        if (invoiceRequestWrapper.InvoiceRequest.Invoice is not null)
        {
            vResp.ProtectedId = invoiceRequestWrapper.InvoiceRequest.Invoice.ProtectedId ?? string.Empty;
        }

        var cert = await CertProvider.Get(true);

        // A missing certificate ends the call with code #999 before any client setup.
        if (cert == null)
        {
            ErrorCode = "#999";
            Message = "Napaka pri branju certifikata";
            return vResp;
        }

        // Outside the try, so exceptions from client setup reach the caller.
        await EnsureClient();

        try
        {
            var jwt = await JWT.TokenAsync(GetTokenHeader(cert), invoiceRequestWrapper, FURSConverter.Settings);

            if (jwt is null)
            {
                // This return is a fresh object, so ProtectedId is lost and ErrorCode and Message
                // stay empty.
                return new InvResp { Success = false, UniqueInvoiceId = string.Empty };
            }

            var jsonBody = JsonSerializer.Serialize(new { token = jwt.Token });
            var response = await SendAsync("/invoices", jsonBody);

            if (!response.IsSuccessful)
            {
                ErrorCode = response.StatusCode;
                Message = response.ErrorMessage;
                return vResp;
            }

            // A null deserialization throws, which the catch below turns into #998.
            var resp = JsonSerializer.Deserialize<JWTResponse>(response.Content) ?? throw new Exception("Invalid response object");

            jwt = await JWT.ParseTokenAsync(resp.token, false);

            var wrapper = JsonSerializer.Deserialize<InvoiceRespWrapper>(jwt.PayloadString, FURSConverter.Settings);
            // A missing wrapper yields an empty InvoiceResponse, which falls into the no-id branch
            // below.
            var respObj = wrapper?.InvoiceResponse ?? new InvoiceResponse();

            // forceFail treats even a returned id as a failure: Success stays false and
            // UniqueInvoiceId stays unset.
            if (string.IsNullOrWhiteSpace(respObj.UniqueInvoiceId) || forceFail)
            {
                if (respObj.Error is not null)
                {
                    ErrorCode = respObj.Error.ErrorCode;
                    Message = respObj.Error.ErrorMessage;
                }
                else
                {
                    ErrorCode = "#999";
                    Message = "Neznana napaka pri potrjevanju računa. FURS ni vrnil EOR številke.";
                }
            }
            else
            {
                vResp.UniqueInvoiceId = respObj.UniqueInvoiceId;
                vResp.Success = true;
                return vResp;
            }

            return vResp;
        }
        catch (Exception e)
        {
            ErrorCode = "#998";
            Message = "Napaka pri dostopu do FURS strežnika:\n" + e;
            return vResp;
        }
    }

    /// <summary>
    /// Each message is handed out once; a second call returns an empty string.
    /// </summary>
    public string GetMessage()
    {
        var msg = Message;
        Message = string.Empty;
        return msg;
    }

    /// <summary>
    /// The lowercase property name matches the "token" key in the server's JSON.
    /// </summary>
    protected class JWTResponse
    {
        public string token { get; set; } = string.Empty;
    }
}

/*
 * Talks to the FURS cash register service over REST. Ping posts an echo request, and SendInvoice
 * posts an invoice token and reads back the unique invoice identifier. The Client property builds
 * a single RestClient lazily with the device's client certificate, and rebuilds it when the test
 * flag changes or after ResetClient or Ping clears it. Network and server errors are stored in
 * ErrorCode and Message rather than thrown, so those properties describe only the last call.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Helpers;
using RestSharp;
using System;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services;

public class FURSService : IFURSService
{
    readonly IJWTService JWT;
    readonly ICertificateAliasProvider CertAlias;
    readonly ICertificateProvider CertProvider;
    readonly IPosAppContext Context;
    readonly ClientLocalizer Loc;
    readonly ICommonParametersLoader CommonParametersLoader;

    bool _test = false;
    const string FURSTESTURL = "https://blagajne-test.fu.gov.si:9002/v1/cash_registers";
    const string FURSURL = "https://blagajne.fu.gov.si:9003/v1/cash_registers";


    /// <summary>
    /// Builds a client for the test or production address, passed through
    /// FiscalAddressSettings.FURS, with a 10 second timeout. TLS 1.2 is added to
    /// ServicePointManager.SecurityProtocol, which is a process-wide setting.
    /// </summary>
    private void SetupClient()
    {
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        var options = new RestClientOptions(FiscalAddressSettings.FURS(_test ? FURSTESTURL : FURSURL));
        options.Timeout = TimeSpan.FromMilliseconds(10000);
        if (Context != null)
        {
            // GetCert reads CurrentPosDevice, so without a device the client is built with no
            // client certificate.
            var clientCert = GetCert();
            if (clientCert != null)
            {
                X509Certificate2[] certs = { clientCert };
                options.ClientCertificates = [.. certs];
            }
        }

        // In test mode, or when IgnorirajNapakeStrezniskegaCertifikata is set, the callback takes
        // over server certificate checking and accepts every certificate. The flag is read only
        // here, so changing it has no effect until the client is rebuilt.
        if (_test || IgnorirajNapakeStrezniskegaCertifikata)
        {
            options.RemoteCertificateValidationCallback = IgnoreServerCertErrorCallback;
        }
        _client = new RestClient(options);
    }

    public string HeaderString { get; set; } = string.Empty;
    public string PayloadString { get; set; } = string.Empty;
    public string ErrorCode { get; private set; } = string.Empty;
    public string Message { get; private set; } = string.Empty;
    public bool IgnorirajNapakeStrezniskegaCertifikata { get; set; } = false;

    /// <summary>
    /// Created on first access and then reused, so the address and certificate stay fixed until
    /// _client is cleared.
    /// </summary>
    public RestClient Client
    {
        get
        {
            if (_client == null)
            {
                SetupClient();
            }
            return _client;
        }
    }

    /// <summary>
    /// For a device that uses a server certificate, the certificate comes from CertProvider, and
    /// this call blocks on its task. Any other device is matched by exact string equality between
    /// the serial number and CertificateAliasID in the current user's personal store. Null means
    /// there is no device or no match.
    /// </summary>
    private X509Certificate2 GetCert()
    {
        try
        {
            X509Store store = new X509Store(StoreName.My);
            var currentPosDevice = Context.CurrentPosDevice;
            if (currentPosDevice == null) return null;
            if (currentPosDevice.UsesServerCertificate && CertProvider != null)
                return CertProvider.Get(true).Result;
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection AllPosCerts = store.Certificates;
            foreach (X509Certificate2 cert in store.Certificates)
            {
                try
                {
                    if (cert.SerialNumber == currentPosDevice.CertificateAliasID)
                    {
                        return cert;
                    }
                }
                catch
                {
                    // ignore, move on - XML exceptions, broken keys 
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            throw new UserFriendlyException(ex.Message, Loc.GetCertificateErrorReading());
        }
    }

    private bool IgnoreServerCertErrorCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return true;
    }

    static string FormatDN(X500DistinguishedName name)
    {
        return name.Name.Replace(", ", ",");
    }

    /// <summary>
    /// Builds the JWT header from the certificate. Each DN has ", " collapsed to ",", so "CN=A,
    /// O=B" becomes "CN=A,O=B". The hex serial is parsed to Int64, so serial "0A1B" gives 2587, and
    /// a serial longer than 16 hex digits throws OverflowException.
    /// </summary>
    public static TokenHeader GetTokenHeader(X509Certificate2 cert)
    {
        return new TokenHeader
        {
            SubjectName = FormatDN(cert.SubjectName),
            IssuerName = FormatDN(cert.IssuerName),
            Serial = Int64.Parse(cert.SerialNumber, System.Globalization.NumberStyles.HexNumber)
        };
    }
    public bool Test
    {
        get
        {
            return _test;
        }
        set
        {
            if (value != _test)
            {
                _test = value;
                if (_client != null)
                {
                    // The client's address and certificate check are fixed when it is made.
                    SetupClient();
                }
            }
        }
    }
    RestClient _client;
    TokenHeader _th = new TokenHeader();
    RestRequest _req = new RestRequest();

    public FURSService(IJWTService jwt, ICertificateAliasProvider certAlias, ICertificateProvider certProvider, IPosAppContext context, ClientLocalizer loc, ICommonParametersLoader commonParametersLoader)
    {
        JWT = jwt;
        CertAlias = certAlias;
        CertProvider = certProvider;
        Context = context;
        Loc = loc;
        CommonParametersLoader = commonParametersLoader;
        // The constructor waits synchronously for the settings to load, so creating the service
        // blocks on that call and rethrows any failure from it.
        CommonParametersLoader.LoadSettings().GetAwaiter().GetResult();
    }

    public void ResetClient()
    {
        _client = null;
    }

    public async Task<bool> Ping()
    {
        //force new client
        _client = null;
        // A missing device throws, unlike network failures, which are reported through ErrorCode.
        if (Context.CurrentPosDevice == null)
        {
            throw new Exception("Context is required for fiscalization!");
        }
        // A device VAT number listed in SloveneFiscalizationService.TestTaxNumbers switches to the
        // test address, and Ping never switches back. Because _client was just cleared, the setter
        // only flips the flag, and Client builds a fresh client.
        if (SloveneFiscalizationService.TestTaxNumbers.Contains(Context.CurrentPosDevice.VATNumber))
        {
            Test = true;
        }

        _req = new RestRequest("/echo", Method.Post);
        _req.AddJsonBody(new { EchoRequest = "furs" });
        ErrorCode = "";
        Message = "";

        RestResponse resp;
        try
        {
            resp = await Client.ExecuteAsync(_req);
        }
        catch (Exception e)
        {
            ErrorCode = "#998";
            Message = "Napaka pri dostopu do FURS strežnika:\n" + e.ToString();
            return false;
        }

        // A failed status gives an ErrorCode such as "503 ServiceUnavailable" together with the
        // transport error text; on success, Message holds the response body.
        if (!resp.IsSuccessful)
        {
            ErrorCode = ((int)resp.StatusCode).ToString() + " " + resp.StatusCode.ToString();
            Message = resp.ErrorMessage;
        }
        else
        {
            Message = resp.Content;
        }
        return resp.IsSuccessful;
    }
    public InvoiceRequest NewInvoiceRequest(bool salesBook = false)
    {
        return new InvoiceRequest(salesBook);
    }

    public class JWTResponse
    {
        public string token { get; set; } = string.Empty;
    }

    /// <summary>
    /// Throws InvalidOperationException when the request's CertAlias is empty or differs from the
    /// device's current alias. ProtectedId is copied first, so the returned InvResp carries it on
    /// every later failure path. Success and UniqueInvoiceId are set only when the service returns
    /// an identifier and forceFail is false.
    /// </summary>
    public async Task<InvResp> SendInvoice(InvoiceRequestWrapper invoiceRequestWrapper, bool forceFail = false)
    {
        InvResp vResp = new();
        if (String.IsNullOrEmpty(invoiceRequestWrapper.InvoiceRequest.CertAlias) || String.IsNullOrEmpty(CertAlias.GetFURSCertificateAlias()))
            throw new InvalidOperationException("FURS certifikat ni določen");
        if (invoiceRequestWrapper.InvoiceRequest.CertAlias != CertAlias.GetFURSCertificateAlias())
            throw new InvalidOperationException("FURS certifikat v zahtevi je različen od trenutno določenega");
        if(invoiceRequestWrapper.InvoiceRequest.Invoice != null)
            vResp.ProtectedId = invoiceRequestWrapper.InvoiceRequest.Invoice.ProtectedId ?? string.Empty;

        var cert = GetCert();
        if (cert == null)
        {
            ErrorCode = "#999";
            Message = "Napaka pri branju certifikata";
            return vResp;
        }

        // IJWTService builds the token from the certificate header, the whole wrapper and the
        // certificate, using FURSConverter.Settings for serialization.
        var token = JWT.Token(GetTokenHeader(cert), invoiceRequestWrapper, cert, FURSConverter.Settings);

        _req = new RestRequest("/invoices", Method.Post);
        _req.AddHeader("Content-Type", "application/json; charset=UTF-8");
        _req.AddJsonBody(new { token = token.Token });

        // Message is reset to null here rather than to empty, so it stays null after a success
        // unless the response sets it.
        ErrorCode = ""; Message = null;
        RestResponse resp;
        try
        {
            resp = await Client.ExecuteAsync(_req);
        }
        catch (Exception e)
        {
            ErrorCode = "#998"; Message = "Napaka pri dostopu do FURS strežnika:<br/>" + e.ToString();
            return vResp;
        }

        if (!resp.IsSuccessful)
        {
            ErrorCode = ((int)resp.StatusCode).ToString() + " " + resp.StatusCode.ToString();
            Message = resp.ErrorMessage;
        }
        else
        {
            InvoiceResponse iResp;
            try
            {
                // The body counts as JSON when the content type says so, or when it starts with {
                // or [ after leading whitespace. Any other body is returned as the message with
                // code #999.
                bool isJson =
                    (resp.ContentType?.Contains("application/json", StringComparison.OrdinalIgnoreCase) ?? false)
                    || (!string.IsNullOrWhiteSpace(resp.Content) &&
                        (resp.Content.TrimStart().StartsWith("{") || resp.Content.TrimStart().StartsWith("[")));

                if (isJson)
                {
                    JWTResponse? jo = System.Text.Json.JsonSerializer.Deserialize<JWTResponse>(resp.Content);
                    if (jo != null)
                    {
                        var respToken = jo.token;
                        // The reply is itself a token: its token field is parsed by IJWTService,
                        // and the payload is deserialized into InvoiceRespWrapper. A null wrapper
                        // gives an empty InvoiceResponse, which then falls into the
                        // missing-identifier branch.
                        token = JWT.ParseToken(respToken, false);
                        var respDeserialized = System.Text.Json.JsonSerializer.Deserialize<InvoiceRespWrapper>(token.PayloadString, FURSConverter.Settings);
                        iResp = respDeserialized != null ? respDeserialized.InvoiceResponse : new InvoiceResponse();
                    }
                    else
                        throw new Exception("Invalid response object");
                }
                else
                {
                    ErrorCode = "#999";
                    Message = resp.Content;
                    return vResp;
                }
            }
            catch (Exception e)
            {
                ErrorCode = "#999";
                Message = resp.Content + "<br/><br/><br/>Napaka pri branju odgovora<br/>" + e.Message;
                return vResp;
            }

            // The non-short-circuit | evaluates both sides. forceFail marks the call as failed
            // even when an identifier came back, and the service's own error code and message are
            // used when it sent them.
            if (String.IsNullOrWhiteSpace(iResp.UniqueInvoiceId) | forceFail)
            {
                if (iResp.Error != null)
                {
                    ErrorCode = iResp.Error.ErrorCode;
                    Message = iResp.Error.ErrorMessage;
                }
                else
                {
                    ErrorCode = "#999";
                    Message = "Neznana napaka pri potrjevanju računa. FURS ni vrnil EOR številke.";
                }
            }
            else
            {
                vResp.UniqueInvoiceId = iResp.UniqueInvoiceId;
                vResp.Success = true;
            }
        }
        return vResp;
    }
}

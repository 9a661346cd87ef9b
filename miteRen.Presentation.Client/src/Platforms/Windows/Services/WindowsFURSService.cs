/*
 * Sends FURS requests over HTTPS with a client certificate, using a RestSharp client that is built
 * once and reused. EnsureClient gets the certificate from the certificate provider and requires it
 * to hold a private key. It then configures the base URL, a ten-second timeout and TLS 1.2.
 * OnTestModeChanged and ResetClient drop the cached client, so the next SendAsync rebuilds it with
 * the current base URL, certificate and validation setting. SendAsync posts the JSON body and
 * turns the RestSharp response, or an exception thrown while executing, into a FursResponse.
 */
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services;
using RestSharp;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace miteRen.Presentation.Client.Platforms.Windows.Services;
public class WindowsFURSService : BaseFURSService
{
    /// <summary>
    /// Null until the first send and again after a reset; once built, it keeps the certificate and
    /// URL that were current at that moment.
    /// </summary>
    private RestClient? _client;

    public WindowsFURSService(IJWTService jwt, miteRen.Common.Interfaces.ICertificateAliasProvider certAlias, ICertificateProvider certProvider, IPosAppContext context) : base(jwt, certAlias, certProvider, context)
    {
    }

    protected override async Task EnsureClient()
    {
        if(_client is not null)
        {
            return;
        }

        // A missing certificate, or one without a private key, throws here before any request is
        // made. SendAsync calls this outside its try, so these errors reach its caller rather than
        // becoming a FursResponse.
        var cert = await CertProvider.Get(true)
            ?? throw new InvalidOperationException("FURS certifikat ni določen");
        if(!cert.HasPrivateKey)
        {
            throw new InvalidOperationException("FURS certifikat nima privatnega ključa");
        }

        var options = new RestClientOptions(CurrentBaseUrl)
        {
            Timeout = TimeSpan.FromSeconds(10),
            ClientCertificates = [cert],
            ConfigureMessageHandler = handler =>
            {
                // The TLS version can only be pinned when the handler is an HttpClientHandler;
                // other handler types pass through unchanged.
                if(handler is HttpClientHandler httpClientHandler)
                {
                    httpClientHandler.SslProtocols = SslProtocols.Tls12;
                }
                return handler;
            }
        };

        // In test mode, or when IgnorirajNapakeStrezniskegaCertifikata is set, the callback
        // accepts the server certificate whatever its policy errors.
        if(Test || IgnorirajNapakeStrezniskegaCertifikata)
        {
            options.RemoteCertificateValidationCallback = IgnoreServerCertErrorCallback;
        }

        _client = new RestClient(options);
    }

    protected override void OnTestModeChanged()
    {
        _client = null;
    }

    protected override async Task<FursResponse> SendAsync(string relativeUrl, string jsonBody)
    {
        await EnsureClient();

        var request = new RestRequest(relativeUrl, Method.Post);
        request.AddStringBody(jsonBody, DataFormat.Json);

        RestResponse response;
        try
        {
            if(_client is null)
            {
                throw new InvalidOperationException("RestClient is not initialized");
            }

            response = await _client.ExecuteAsync(request);
        }
        catch(Exception ex)
        {
            // Exceptions thrown while executing become an unsuccessful response that carries the
            // exception message.
            return new FursResponse { IsSuccessful = false, ErrorMessage = ex.Message };
        }

        var result = new FursResponse
        {
            IsSuccessful = response.IsSuccessful,
            StatusCode = $"{(int)response.StatusCode} {response.StatusCode}",
            ErrorMessage = response.IsSuccessful ? null : response.ErrorMessage ?? string.Empty,
            Content = response.Content ?? string.Empty
        };

        return result;
    }

    private static bool IgnoreServerCertErrorCallback(object sender, X509Certificate? certificate, X509Chain? chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        return true;
    }

    public override void ResetClient()
    {
        _client = null;
    }
}

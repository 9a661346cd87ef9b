// Stand-in for the Slovenian tax authority's (FURS) fiscal cash-register service (REST + JWS):
// POST {base}/invoices takes {"token": JWS}, checks its RS256 signature against the TLS client
// certificate that the header names (subject_name, issuer_name, serial), and answers with a JWS whose
// payload is an InvoiceResponse carrying a new EOR (UniqueInvoiceID) or, when it doesn't verify, an Error.
// POST {base}/echo answers {"EchoResponse": what was sent}. Base: https://127.0.0.1:PORT/v1/cash_registers
using System.Buffers.Text;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Https;

namespace FiscalStandIn;

public sealed class FursServer : IAsyncDisposable
{
    public const string BasePath = "/v1/cash_registers";
    private WebApplication? _app;

    /// <summary>The HTTPS certificate, made at start; it also signs the answers.</summary>
    public X509Certificate2 Certificate { get; } = StandInTls.CreateServerCertificate("FURS stand-in");
    public int Port { get; private set; }
    public string BaseAddress => $"https://127.0.0.1:{Port}{BasePath}";
    /// <summary>When set, the certificate is put into the current user's Root store while running.</summary>
    public bool TrustCertificate { get; set; }
    public Action<string>? Log { get; set; }

    public async Task StartAsync(int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(new HttpsConnectionAdapterOptions
        {
            ServerCertificate = Certificate,
            ClientCertificateMode = ClientCertificateMode.AllowCertificate,
            // Any client certificate is taken; the token's signature is what gets checked.
            ClientCertificateValidation = (_, _, _) => true,
        })));
        _app = builder.Build();
        _app.MapPost(BasePath + "/invoices", (Func<HttpContext, Task<IResult>>)Invoice);
        _app.MapPost(BasePath + "/echo", (Func<HttpContext, Task<IResult>>)Echo);
        if (TrustCertificate) StandInTls.Trust(Certificate);
        await _app.StartAsync();
        Port = new Uri(_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;
    }

    public async Task Stop()
    {
        if (_app == null) return;
        await _app.StopAsync();
        await _app.DisposeAsync();
        _app = null;
        if (TrustCertificate) StandInTls.Untrust(Certificate);
    }

    public ValueTask DisposeAsync() => new(Stop());

    private async Task<IResult> Invoice(HttpContext http)
    {
        var body = await JsonNode.ParseAsync(http.Request.Body);
        var token = body?["token"]?.GetValue<string>();
        var clientCert = await http.Connection.GetClientCertificateAsync();
        var refusal = Verify(token, clientCert, out var payload);
        var request = payload?["InvoiceRequest"];
        if (refusal == null && request == null) refusal = "The payload holds no InvoiceRequest.";

        var answer = new JsonObject
        {
            ["Header"] = new JsonObject
            {
                ["DateTime"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                ["MessageID"] = request?["Header"]?["MessageID"]?.GetValue<string>() ?? Guid.NewGuid().ToString(),
            },
        };
        // Any request whose token verifies gets a fresh random GUID as its EOR. The invoice's own
        // fields, such as tax numbers, amounts and the protective mark, are neither checked nor
        // kept, so sending the same invoice twice gives two different EORs. FURS, by contrast,
        // validates the invoice data and answers with an Error when it is wrong.
        if (refusal == null)
            answer["UniqueInvoiceID"] = Guid.NewGuid().ToString();
        else
            answer["Error"] = new JsonObject { ["ErrorCode"] = "S002", ["ErrorMessage"] = refusal };
        Log?.Invoke(refusal == null ? $"invoice: EOR {answer["UniqueInvoiceID"]}" : $"invoice refused: {refusal}");
        return Results.Json(new { token = Sign(new JsonObject { ["InvoiceResponse"] = answer }) });
    }

    private async Task<IResult> Echo(HttpContext http)
    {
        var text = await new StreamReader(http.Request.Body).ReadToEndAsync();
        JsonNode? sent = null;
        try { sent = JsonNode.Parse(text); } catch (JsonException) { }
        // Either {"EchoRequest": "..."} (or any one-value object), a JSON string, or plain text.
        var value = sent is JsonObject o && o.Count > 0 ? o.First().Value?.ToString()
            : sent is JsonValue v ? v.ToString() : text;
        Log?.Invoke($"echo: {value}");
        return Results.Json(new JsonObject { ["EchoResponse"] = value });
    }

    /// <summary>Null when the JWS verifies against the client certificate its header names; else why not.</summary>
    private static string? Verify(string? token, X509Certificate2? cert, out JsonNode? payload)
    {
        payload = null;
        var parts = token?.Split('.');
        if (parts is not { Length: 3 }) return "The token is not a compact JWS.";
        JsonNode? header;
        try
        {
            header = JsonNode.Parse(Base64Url.DecodeFromChars(parts[0]));
            payload = JsonNode.Parse(Base64Url.DecodeFromChars(parts[1]));
        }
        catch (Exception e) when (e is JsonException or FormatException)
        {
            return "The token's header or payload is not base64url JSON.";
        }
        if (header?["alg"]?.GetValue<string>() != "RS256") return "The token is not signed with RS256.";
        if (cert == null) return "No client certificate was presented.";
        if (DateTime.Now < cert.NotBefore || DateTime.Now > cert.NotAfter) return "The certificate is not valid now.";
        if (header["subject_name"]?.GetValue<string>() != Dn(cert.SubjectName)
            || header["issuer_name"]?.GetValue<string>() != Dn(cert.IssuerName)
            || header["serial"]?.GetValue<long>() != long.Parse(cert.SerialNumber, System.Globalization.NumberStyles.HexNumber))
            return "The token's header does not name the client certificate.";
        using var rsa = cert.GetRSAPublicKey();
        byte[] signature;
        try { signature = Base64Url.DecodeFromChars(parts[2]); }
        catch (FormatException) { return "The signature is not base64url."; }
        if (rsa == null || !rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
            return "The signature does not verify.";
        return null;
    }

    private static string Dn(X500DistinguishedName name) => name.Name.Replace(", ", ",");

    private string Sign(JsonNode payload)
    {
        var header = new JsonObject
        {
            ["alg"] = "RS256",
            ["subject_name"] = Dn(Certificate.SubjectName),
            ["issuer_name"] = Dn(Certificate.IssuerName),
            ["serial"] = long.Parse(Certificate.SerialNumber, System.Globalization.NumberStyles.HexNumber),
        };
        var input = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(header.ToJsonString())) + "."
            + Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        using var rsa = Certificate.GetRSAPrivateKey()!;
        return input + "." + Base64Url.EncodeToString(rsa.SignData(Encoding.ASCII.GetBytes(input), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
    }
}

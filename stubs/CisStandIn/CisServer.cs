// Stand-in for the Croatian tax administration's fiscal service (CIS): a SOAP POST whose body holds
// a RacunZahtjev or PromijeniPodatkeRacunaZahtjev (namespace f73) signed with an enveloped XMLDSig
// signature. It checks the signature against the certificate in the signature's KeyInfo (which must be
// valid now) and answers a RacunZahtjev with a new JIR in RacunOdgovor, a data change with code p005;
// what doesn't verify gets HTTP 500 with a Greska (SifraGreske, PorukaGreske). Address: https://127.0.0.1:PORT/FiskalizacijaService
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace FiscalStandIn;

public sealed class CisServer : IAsyncDisposable
{
    private const string F73 = "http://www.apis-it.hr/fin/2012/types/f73";
    private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    private WebApplication? _app;

    public X509Certificate2 Certificate { get; } = StandInTls.CreateServerCertificate("CIS stand-in");
    public int Port { get; private set; }
    public string Address => $"https://127.0.0.1:{Port}/FiskalizacijaService";
    /// <summary>When set, the certificate is put into the current user's Root store while running
    /// (the client checks the server certificate).</summary>
    public bool TrustCertificate { get; set; }
    public Action<string>? Log { get; set; }

    public async Task StartAsync(int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(Certificate)));
        _app = builder.Build();
        _app.MapPost("/{**path}", (Func<HttpContext, Task<IResult>>)Handle);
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

    private async Task<IResult> Handle(HttpContext http)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        XmlElement? request = null;
        string? refusal;
        try
        {
            doc.LoadXml(await new StreamReader(http.Request.Body).ReadToEndAsync());
            request = doc.GetElementsByTagName("Body", Soap).OfType<XmlElement>().FirstOrDefault()
                ?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.NamespaceURI == F73);
            refusal = request == null ? "No f73 request in the SOAP body." : Verify(doc, request);
        }
        catch (XmlException e)
        {
            refusal = "The request is not XML: " + e.Message;
        }

        var messageId = request?["Zaglavlje", F73]?["IdPoruke", F73]?.InnerText ?? Guid.NewGuid().ToString();
        var header = $"<tns:Zaglavlje><tns:IdPoruke>{messageId}</tns:IdPoruke><tns:DatumVrijeme>{DateTime.Now:dd.MM.yyyyTHH:mm:ss}</tns:DatumVrijeme></tns:Zaglavlje>";
        string body;
        if (refusal != null)
        {
            var name = request?.LocalName.Replace("Zahtjev", "Odgovor") ?? "RacunOdgovor";
            body = $"<tns:{name}>{header}<tns:Greske><tns:Greska><tns:SifraGreske>s004</tns:SifraGreske><tns:PorukaGreske>{Escape(refusal)}</tns:PorukaGreske></tns:Greska></tns:Greske></tns:{name}>";
        }
        else if (request!.LocalName == "RacunZahtjev")
        {
            var jir = Guid.NewGuid().ToString();
            body = $"<tns:RacunOdgovor>{header}<tns:Jir>{jir}</tns:Jir></tns:RacunOdgovor>";
            Log?.Invoke($"{request.LocalName}: JIR {jir}");
        }
        else if (request.LocalName == "PromijeniPodatkeRacunaZahtjev")
        {
            body = $"<tns:PromijeniPodatkeRacunaOdgovor>{header}<tns:PorukaOdgovora><tns:SifraPoruke>p005</tns:SifraPoruke></tns:PorukaOdgovora></tns:PromijeniPodatkeRacunaOdgovor>";
            Log?.Invoke($"{request.LocalName}: accepted");
        }
        else
        {
            refusal = "Unknown request " + request.LocalName;
            body = $"<tns:Odgovor>{header}<tns:Greske><tns:Greska><tns:SifraGreske>s001</tns:SifraGreske><tns:PorukaGreske>{Escape(refusal)}</tns:PorukaGreske></tns:Greska></tns:Greske></tns:Odgovor>";
        }
        if (refusal != null) Log?.Invoke($"refused: {refusal}");

        var envelope = $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><soap:Envelope xmlns:soap=\"{Soap}\" xmlns:tns=\"{F73}\"><soap:Body>{body}</soap:Body></soap:Envelope>";
        return Results.Content(envelope, "text/xml; charset=utf-8", statusCode: refusal == null ? 200 : 500);
    }

    /// <summary>Null when the request carries an enveloped signature over itself that verifies
    /// against the certificate in its KeyInfo; else why not.</summary>
    private static string? Verify(XmlDocument doc, XmlElement request)
    {
        var signatureElement = request.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
        if (signatureElement == null) return "The request is not signed.";
        var signed = new SignedXml(doc);
        try
        {
            signed.LoadXml(signatureElement);
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
            return "The signature cannot be read: " + e.Message;
        }
        var id = request.GetAttribute("Id");
        if (string.IsNullOrEmpty(id) || signed.SignedInfo?.References.Count != 1
            || ((Reference)signed.SignedInfo.References[0]!).Uri != "#" + id)
            return "The signature does not cover the request.";
        var certificate = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates?.OfType<X509Certificate2>() ?? []).FirstOrDefault();
        if (certificate == null) return "The signature carries no certificate.";
        if (DateTime.Now < certificate.NotBefore || DateTime.Now > certificate.NotAfter) return "The certificate is not valid now.";
        // Passing true checks the signature only against the key in that certificate, not its
        // chain or issuer. Any self-signed certificate within its dates passes here, while the
        // real CIS also requires a recognised fiscal certificate.
        return signed.CheckSignature(certificate, true) ? null : "The signature does not verify.";
    }

    private static string Escape(string text) => System.Security.SecurityElement.Escape(text);
}

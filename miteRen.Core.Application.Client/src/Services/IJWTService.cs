/*
 * Parses and builds JWT tokens. ParseToken and ParseTokenAsync take a signature-check flag that
 * defaults to true, while Parse has no such flag.
 */
using miteRen.Core.Application.Client.Features.FURS.Model;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace miteRen.Core.Application.Client.Services;

public interface IJWTService
{
    JWTToken ParseToken(string tokenString, bool checkSignature = true);

    JWTToken Parse(string tokenString);

    JWTToken Token(object header, object payload, X509Certificate2 cert,
        JsonSerializerOptions? serializerSettings = null);

    /// <summary>
    /// Signs with the certificate the service resolves itself; null when nothing signed.
    /// </summary>
    Task<JWTToken?> TokenAsync(object header, object payload, JsonSerializerOptions? serializerSettings = null);

    /// <summary>
    /// ParseTokenAsync returns a nullable token, unlike the synchronous ParseToken.
    /// </summary>
    Task<JWTToken?> ParseTokenAsync(string tokenString, bool checkSignature = true);
}

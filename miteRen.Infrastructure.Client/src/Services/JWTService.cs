/*
 * Builds and reads compact JWS tokens. The header and payload are serialized to JSON,
 * Base64Url-encoded and joined with a dot, and that text is signed through the signature service,
 * with the signature appended as a third Base64Url part. The certificate is resolved in a fixed
 * order: first the shared cache, then the FURS alias when no server certificate is used, otherwise
 * a server certificate that is loaded from PKCS#12 and stored in the cache. Parsing decodes the
 * three parts and can recompute the signature the same way to compare it. The synchronous methods
 * block on the async ones.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Helpers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

namespace miteRen.Infrastructure.Client.Services
{
    public class JWTService : IJWTService

    {
        private readonly ISignatureService _signService;
        private readonly ICertificateAliasProvider _certAlias;
        private readonly ICertificateCacheService _certificateCache;

        public JWTService(ISignatureService signService, ICertificateAliasProvider certAlias, ICertificateCacheService certificateCacheService)
        {
            _signService = signService;
            _certAlias = certAlias;
            _certificateCache = certificateCacheService;
        }

        public async Task<JWTToken?> TokenAsync(object header, object payload, JsonSerializerOptions serializerSettings = null)
        {
            // With null options the serializer uses its defaults, so the options passed in decide
            // property names and therefore the exact bytes that get signed.
            var headerJson = JsonSerializer.Serialize(header, serializerSettings);
            var payloadJson = JsonSerializer.Serialize(payload, serializerSettings);
            var headerB64 = Base64Url.Encode(Encoding.UTF8.GetBytes(headerJson));
            var payloadB64 = Base64Url.Encode(Encoding.UTF8.GetBytes(payloadJson));
            // The encoded text is what gets signed, not the raw JSON, so verification has to
            // recompute over the same encoded header and payload, which ParseTokenAsync does.
            var signingInput = $"{headerB64}.{payloadB64}";

            var sig = await SignWithResolvedCertificateAsync(signingInput);
            // If no signature comes back, the method returns a null token instead of throwing.
            if (sig == null)
                return null;

            var sigB64 = Base64Url.Encode(sig);
            var token = $"{signingInput}.{sigB64}";

            return new JWTToken
            {
                HeaderString = headerJson,
                PayloadString = payloadJson,
                Token = token
            };
        }

        private async Task<byte[]?> SignWithResolvedCertificateAsync(string data)
        {
            var cachedCertificate = _certificateCache.GetCertificate();
            // A cached certificate is used only if it has a private key. Otherwise resolution
            // falls through to the alias or the server certificate.
            if (cachedCertificate != null && cachedCertificate.Value.Certificate.HasPrivateKey)
            {
                return await _signService.SignWithCertificate(cachedCertificate.Value.Certificate, data);
            }

            if (!_certAlias.UsingServerCertificate())
            {
                // When no server certificate is in use, signing goes by the FURS certificate alias
                // and nothing is cached.
                return await _signService.SignWithCertificateHash(_certAlias.GetFURSCertificateAlias(), data);
            }

            var serverCert = await _certAlias.GetServerCertificate() ?? throw new CryptographicException("Server certificate not found.");
            // The server certificate's Cert field holds Base64 PKCS#12 data, opened with the
            // password from CertificateHelper.GetPass. Caching it lets later signing and parsing
            // calls skip this load.
            var loadedCertificate = X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(serverCert.Cert), CertificateHelper.GetPass(serverCert, true), X509KeyStorageFlags.DefaultKeySet);
            _certificateCache.SetCertificate(loadedCertificate, true);
            return await _signService.SignWithCertificate(loadedCertificate, data);
        }

        public async Task<JWTToken?> ParseTokenAsync(string tokenString, bool checkSignature = true)
        {
            // Splitting on '.' must give exactly three parts. A token with missing or extra parts
            // throws FormatException before anything is decoded.
            var parts = tokenString.Split('.');
            if (parts.Length != 3)
                throw new FormatException("Invalid JWT format.");

            var headerJson = Encoding.UTF8.GetString(Base64Url.Decode(parts[0]));
            var payloadJson = Encoding.UTF8.GetString(Base64Url.Decode(parts[1]));
            var signature = Base64Url.Decode(parts[2]);

            if (checkSignature)
            {
                // The signature is recomputed over the header and payload text exactly as it
                // appears in the token and compared byte for byte with the decoded third part. Any
                // difference throws CryptographicException.
                var data = $"{parts[0]}.{parts[1]}";
                var computed = await ResolveSignatureAsync(data);

                if (!AreEqual(computed, signature))
                    throw new CryptographicException("Invalid signature.");
            }

            return new JWTToken()
            {
                Token = tokenString,
                HeaderString = headerJson,
                PayloadString = payloadJson,

            };
        }

        private async Task<byte[]?> ResolveSignatureAsync(string data)
        {
            var cachedCertificate = _certificateCache.GetCertificate();
            // Unlike signing, this path uses a cached certificate without checking whether it has
            // a private key.
            if (cachedCertificate != null)
            {
                return await _signService.ParseWithCertificate(cachedCertificate.Value.Certificate, data);
            }

            if (!_certAlias.UsingServerCertificate())
            {
                return await _signService.ParseWithCertificateHash(_certAlias.GetFURSCertificateAlias(), data);
            }

            var serverCert = await _certAlias.GetServerCertificate() ?? throw new CryptographicException("Server certificate not found.");
            var loadedCertificate = X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(serverCert.Cert), CertificateHelper.GetPass(serverCert, true), X509KeyStorageFlags.DefaultKeySet);
            _certificateCache.SetCertificate(loadedCertificate, true);
            return await _signService.ParseWithCertificate(loadedCertificate, data);
        }

        /// <summary>
        /// Same compact JWS as TokenAsync, signed with the certificate the caller already holds.
        /// </summary>
        public JWTToken Token(object header, object payload, X509Certificate2 cert, JsonSerializerOptions? serializerSettings = null)
        {
            var headerJson = JsonSerializer.Serialize(header, serializerSettings);
            var payloadJson = JsonSerializer.Serialize(payload, serializerSettings);
            var signingInput = $"{Base64Url.Encode(Encoding.UTF8.GetBytes(headerJson))}.{Base64Url.Encode(Encoding.UTF8.GetBytes(payloadJson))}";
            // The async signing call is blocked on, so this method runs synchronously on the
            // caller's thread and skips the cache and alias resolution entirely.
            var sig = _signService.SignWithCertificate(cert, signingInput).GetAwaiter().GetResult();

            return new JWTToken
            {
                HeaderString = headerJson,
                PayloadString = payloadJson,
                Token = $"{signingInput}.{Base64Url.Encode(sig)}"
            };
        }

        public JWTToken ParseToken(string tokenString, bool checkSignature = true)
            => ParseTokenAsync(tokenString, checkSignature).GetAwaiter().GetResult()!;

        /// <summary>
        /// Reads a token without checking its signature.
        /// </summary>
        public JWTToken Parse(string tokenString)
            => ParseToken(tokenString, false);

        /// <summary>
        /// Compares every byte, so the time taken does not depend on where a mismatch is.
        /// </summary>
        private static bool AreEqual(byte[]? a, byte[] b)
        {
            // A length mismatch returns false at once, and only arrays of equal length reach the
            // fixed-time comparison.
            if (a.Length != b.Length) return false;
            return CryptographicOperations.FixedTimeEquals(a, b);
        }
    }
}

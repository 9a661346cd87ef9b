/*
 * Signs text with an X509 certificate's private key for ISignatureService, and SignatureHelper
 * does all the cryptographic work. Each public method first gets a certificate in one of three
 * ways: FromStore looks it up in the user store, FromData loads it from base64 PKCS#12 data, or
 * the caller passes it in. The method then forwards the certificate with the text and a hash
 * choice. Nothing is cached between calls, so every alias or cert/pass call looks up or decodes
 * the certificate again.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using miteRen.Common.Interfaces;
using miteRen.Device.Common.Helpers;

namespace miteRen.Device.Common.Services
{
    /// <summary>
    /// Desktop implementation of ISignatureService (the Android twin is SignatureServiceAndroid).
    /// Alias overloads take the certificate from the current user's personal store, the alias being
    /// the certificate's serial number; cert/pass overloads load it from base64 PKCS#12 data and its
    /// password. "CertificateHash" variants let the key size pick the hash, "SHA256" ones use SHA-256;
    /// ZOI variants return the MD5 of the signature as 32 lowercase hex characters.
    /// </summary>
    public class SignatureServiceWindows : ISignatureService
    {
        /// <summary>
        /// Only the personal store of the user running the process is searched, so a certificate
        /// installed for the machine is not found. The store is opened read-only and disposed when
        /// the method returns.
        /// </summary>
        private static X509Certificate2 FromStore(string certificateAlias)
        {
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // Passing false for validOnly also returns expired or untrusted certificates. When
            // several certificates share the serial number, the first in the store's collection is
            // used.
            var found = store.Certificates.Find(X509FindType.FindBySerialNumber, certificateAlias, false);
            // The public methods are not async, so this Exception is thrown by the call itself
            // instead of being carried in the returned Task.
            return found.Count > 0 ? found[0] : throw new Exception("Certificate not found!");
        }

        /// <summary>
        /// Bad base64 throws FormatException before loading starts, and the loader throws on a
        /// wrong password. EphemeralKeySet keeps the private key in memory only instead of adding
        /// it to a key store on disk.
        /// </summary>
        private static X509Certificate2 FromData(string cert, string pass)
            => X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(cert), pass, X509KeyStorageFlags.EphemeralKeySet);

        /// <summary>
        /// Passing null as the hash leaves the choice to SignatureHelper, and zoi: true selects its
        /// string result over raw signature bytes.
        /// </summary>
        public Task<string> SignZOIWithCertificateHash(string CertifikateAlias, string StringToSign)
            => SignatureHelper.SignWithCertificateDecoded(FromStore(CertifikateAlias), StringToSign, null, zoi: true);

        public Task<string> SignZOIWithSHA256(string CertifikateAlias, string StringToSign)
            => SignatureHelper.SignWithCertificateDecoded(FromStore(CertifikateAlias), StringToSign, HashAlgorithmName.SHA256, zoi: true);

        public Task<string> SignZOIWithCertificate(X509Certificate2 certificate2, string StringToSign)
            => SignatureHelper.SignWithCertificateDecoded(certificate2, StringToSign, null, zoi: true);

        /// <summary>
        /// The caller's certificate is used as it is and is not disposed here.
        /// </summary>
        public Task<byte[]> SignWithCertificate(X509Certificate2 certificate2, string StringToSign)
            => SignatureHelper.SignWithCertificate(certificate2, StringToSign);

        public Task<byte[]> SignWithCertificateHash(string CertifikateAlias, string StringToSign)
            => SignatureHelper.SignWithCertificate(FromStore(CertifikateAlias), StringToSign);

        public Task<byte[]> SignWithSHA256(string CertifikateAlias, string StringToSign)
            => SignatureHelper.SignWithCertificate(FromStore(CertifikateAlias), StringToSign, HashAlgorithmName.SHA256);

        /// <summary>
        /// The Parse overloads follow the Sign ones one for one, with the same hash choices, but
        /// call ParseWithCertificate.
        /// </summary>
        public Task<byte[]> ParseWithCertificate(X509Certificate2 certificate2, string StringToParse)
            => SignatureHelper.ParseWithCertificate(certificate2, StringToParse);

        public Task<byte[]> ParseWithCertificateHash(string CertifikateAlias, string StringToParse)
            => SignatureHelper.ParseWithCertificate(FromStore(CertifikateAlias), StringToParse);

        public Task<byte[]> ParseWithSHA256(string CertifikateAlias, string StringToParse)
            => SignatureHelper.ParseWithCertificate(FromStore(CertifikateAlias), StringToParse, HashAlgorithmName.SHA256);

        /// <summary>
        /// These overloads repeat the alias ones, but decode a certificate from cert and pass anew
        /// on every call.
        /// </summary>
        public Task<string> SignZOIWithCertificateHash(string cert, string pass, string StringToSign)
            => SignatureHelper.SignWithCertificateDecoded(FromData(cert, pass), StringToSign, null, zoi: true);

        public Task<string> SignZOIWithSHA256(string cert, string pass, string StringToSign)
            => SignatureHelper.SignWithCertificateDecoded(FromData(cert, pass), StringToSign, HashAlgorithmName.SHA256, zoi: true);

        public Task<byte[]> SignWithCertificateHash(string cert, string pass, string StringToSign)
            => SignatureHelper.SignWithCertificate(FromData(cert, pass), StringToSign);

        public Task<byte[]> SignWithSHA256(string cert, string pass, string StringToSign)
            => SignatureHelper.SignWithCertificate(FromData(cert, pass), StringToSign, HashAlgorithmName.SHA256);

        public Task<byte[]> ParseWithCertificateHash(string cert, string pass, string StringToParse)
            => SignatureHelper.ParseWithCertificate(FromData(cert, pass), StringToParse);

        public Task<byte[]> ParseWithSHA256(string cert, string pass, string StringToParse)
            => SignatureHelper.ParseWithCertificate(FromData(cert, pass), StringToParse, HashAlgorithmName.SHA256);
    }
}

/*
 * Implements ISignatureService on Android without supporting its certificate-based operations.
 * Every member that takes an alias, or a certificate and password, throws NotSupportedException,
 * except SignWithCertificate, which returns an already completed task. Code that gets this service
 * through dependency injection must avoid these calls or handle the exception. The scope factory
 * passed to the constructor is stored and exposed as a property.
 */
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Interfaces;

namespace miteRen.Device.Common.Services
{
    public class SignatureServiceAndroid : ISignatureService
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public SignatureServiceAndroid(IServiceScopeFactory ServiceScopeFactory)
        {
            this.ServiceScopeFactory = ServiceScopeFactory;
        }

        /// <summary>
        /// The optional algorithm defaults to null. The result comes from an already completed
        /// task, so awaiting it never yields.
        /// </summary>
        public async Task<string> SignWithCertificate(string CertifikateAlias, string StringToSign, HashAlgorithmName? alg = null)
        {
            return await Task.FromResult("");
        }

        public Task<string> SignZOIWithCertificateHash(string CertifikateAlias, string StringToSign)
        {
            throw new NotSupportedException();
        }

        public Task<string> SignZOIWithSHA256(string CertifikateAlias, string StringToSign)
        {
            throw new NotSupportedException();
        }

        public Task<byte[]> ParseWithCertificateHash(string CertifikateAlias, string StringToParse)
        {
            throw new NotSupportedException();
        }

        public Task<byte[]> ParseWithSHA256(string CertifikateAlias, string StringToParse)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// As an explicit interface implementation, this can be called only through an
        /// ISignatureService reference, not on the concrete class.
        /// </summary>
        Task<byte[]> ISignatureService.SignWithCertificateHash(string CertifikateAlias, string StringToSign)
        {
            throw new NotSupportedException();
        }

        Task<byte[]> ISignatureService.SignWithSHA256(string CertifikateAlias, string StringToSign)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// These overloads take a certificate and password instead of an alias, and like the alias
        /// forms, each one throws when called.
        /// </summary>
        public Task<string> SignZOIWithCertificateHash(string cert, string pass, string StringToSign)
        {
            throw new NotSupportedException();
        }

        public Task<string> SignZOIWithSHA256(string cert, string pass, string StringToSign)
        {
            throw new NotSupportedException();
        }

        public Task<byte[]> SignWithCertificateHash(string cert, string pass, string StringToSign)
        {
            throw new NotSupportedException();
        }

        public Task<byte[]> SignWithSHA256(string cert, string pass, string StringToSign)
        {
            throw new NotSupportedException();
        }

        public Task<byte[]> ParseWithCertificateHash(string cert, string pass, string StringToParse)
        {
            throw new NotSupportedException();
        }

        public Task<byte[]> ParseWithSHA256(string cert, string pass, string StringToParse)
        {
            throw new NotSupportedException();
        }
    }
}

#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace miteRen.gRPC.Protos
{
    /// <summary>Holder for reflection information generated from Protos/invoices.proto</summary>
    public static class InvoicesReflection
    {
        /// <summary>
        /// Assigned only inside the static constructor. The CLR runs that constructor once,
        /// thread-safely, before the first read of Descriptor, so readers never see it half-built
        /// or null unless construction threw.
        /// </summary>
        private static pbr::FileDescriptor descriptor;

        /// <summary>File descriptor for Protos/invoices.proto</summary>
        public static pbr::FileDescriptor Descriptor
        {
            // Reading this property is what triggers the static constructor on first use. Every
            // later call returns the same cached object, so comparing descriptors by reference
            // within the process is reliable.
            get { return descriptor; }
        }

        /// <summary>
        /// Runs exactly once, before any static member is touched. If any step throws, such as
        /// malformed Base64, descriptor bytes that fail to parse or a CLR type table that does not
        /// line up with them, the CLR caches the failure. Every later access to InvoicesReflection
        /// then throws TypeInitializationException instead of retrying.
        /// </summary>
        static InvoicesReflection()
        {
            // The chunks are joined into one Base64 string before decoding, so their boundaries
            // carry no meaning and the whole text must stay valid Base64, or FromBase64String
            // throws FormatException. The decoded bytes are a serialized file descriptor.
            // Hand-editing them without changing the type table below in step would bind
            // properties to the wrong fields or make construction fail.
            byte[] descriptorData = global::System.Convert.FromBase64String(
                string.Concat(
                    "ChVQcm90b3MvaW52b2ljZXMucHJvdG8SCGludm9pY2VzGh9nb29nbGUvcHJv",
                    "dG9idWYvdGltZXN0YW1wLnByb3RvIu0DChFHZXRJbnZvaWNlUmVxdWVzdBIR",
                    "CgRza2lwGAEgASgFSACIAQESEQoEdGFrZRgCIAEoBUgBiAEBEjEKCGRhdGVG",
                    "cm9tGAMgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcEgCiAEBEi8K",
                    "BmRhdGVUbxgEIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXBIA4gB",
                    "ARIXCgpmdXJzTnVtYmVyGAUgASgJSASIAQESHQoQZWxlY3Ryb25pY0Rldmlj",
                    "ZRgGIAEoCUgFiAEBEhwKD2J1c2luZXNzUHJlbWlzZRgHIAEoCUgGiAEBEhwK",
                    "D2lnbm9yZUNyZWF0ZWRCeRgIIAEoCEgHiAEBEiEKFHJldHVybk90aGVyUmVn",
                    "aXN0ZXJzGAkgASgISAiIAQESGAoLc2VhcmNoUXVlcnkYCiABKAlICYgBAUIH",
                    "CgVfc2tpcEIHCgVfdGFrZUILCglfZGF0ZUZyb21CCQoHX2RhdGVUb0INCgtf",
                    "ZnVyc051bWJlckITChFfZWxlY3Ryb25pY0RldmljZUISChBfYnVzaW5lc3NQ",
                    "cmVtaXNlQhIKEF9pZ25vcmVDcmVhdGVkQnlCFwoVX3JldHVybk90aGVyUmVn",
                    "aXN0ZXJzQg4KDF9zZWFyY2hRdWVyeSJ8ChVHZXRGdWxsSW52b2ljZVJlcXVl",
                    "c3QSDgoGbnVtYmVyGAEgASgJEgwKBHllYXIYAiABKAUSFwoPYnVzaW5lc3NQ",
                    "cmVtaXNlGAMgASgJEhgKEGVsZWN0cm9uaWNEZXZpY2UYBCABKAkSEgoKZnVy",
                    "c051bWJlchgFIAEoBSJdChhHZXRJbnZvaWNlc0J5RGFibFJlcXVlc3QSFwoP",
                    "YnVzaW5lc3NQcmVtaXNlGAEgASgJEhgKEGVsZWN0cm9uaWNEZXZpY2UYAiAB",
                    "KAkSDgoGbnVtYmVyGAMgASgJImEKG0dldEl0ZW1Db3B5RG9jdW1lbnRzUmVx",
                    "dWVzdBIUCgxkb2N1bWVudFR5cGUYASABKAUSGgoNbGVnYWxQZXJzb25JZBgC",
                    "IAEoCUgAiAEBQhAKDl9sZWdhbFBlcnNvbklkIlwKHEdldENvbm5lY3RlZERv",
                    "Y3VtZW50c1JlcXVlc3QSPAoUY29ubmVjdGVkSW52b2ljZURhdGEYASADKAsy",
                    "Hi5pbnZvaWNlcy5Db25uZWN0ZWRJbnZvaWNlRGF0YSJFCh9HZXRJdGVtQ29w",
                    "eURvY3VtZW50SXRlbXNSZXF1ZXN0EhUKCGRvY3VtZW50GAIgASgJSACIAQFC",
                    "CwoJX2RvY3VtZW50IlYKElNldEludm9pY2VzUmVxdWVzdBIiCgdpbnZvaWNl",
                    "GAEgAygLMhEuaW52b2ljZXMuSW52b2ljZRIcChRyZXF1ZXN0SW52b2ljZU51",
                    "bWJlchgCIAEoCCI8ChZTZXRWb2lkSW52b2ljZXNSZXF1ZXN0EiIKB2ludm9p",
                    "Y2UYASADKAsyES5pbnZvaWNlcy5JbnZvaWNlIkUKH1NldEZpc2NhbGl6YXRp",
                    "b25JbnZvaWNlc1JlcXVlc3QSIgoHaW52b2ljZRgBIAMoCzIRLmludm9pY2Vz",
                    "Lkludm9pY2UiYAomR2V0TWlzc2luZ0Zpc2NhbGl6YXRpb25JbnZvaWNlc1Jl",
                    "cXVlc3QSNgoIaW52b2ljZXMYASADKAsyJC5pbnZvaWNlcy5JbnZvaWNlRmlz",
                    "Y2FsaXphdGlvbkxvb2t1cCKqAQoaSW52b2ljZUZpc2NhbGl6YXRpb25Mb29r",
                    "dXASCgoCaWQYASABKAkSDAoEeWVhchgCIAEoBRIWCg5pbnZvaWNlX251bWJl",
                    "chgDIAEoBRIbChNidXNpbmVzc19wcmVtaXNlX2lkGAQgASgJEhwKFGVsZWN0",
                    "cm9uaWNfZGV2aWNlX2lkGAUgASgJEh8KF2ludGVybmFsX2ludm9pY2VfbnVt",
                    "YmVyGAYgASgJIkAKGlNldFJlZ2lzdGVySW52b2ljZXNSZXF1ZXN0EiIKB2lu",
                    "dm9pY2UYASADKAsyES5pbnZvaWNlcy5JbnZvaWNlIkYKFkdldEludm9pY2Vz",
                    "SW5mb1JlcXVlc3QSLAoIZGF0ZUZyb20YASABKAsyGi5nb29nbGUucHJvdG9i",
                    "dWYuVGltZXN0YW1wIiQKB0ludm9pY2USGQoRc2VyaWFsaXplZEludm9pY2UY",
                    "ASABKAkiLgoQSXRlbUNvcHlEb2N1bWVudBIaChJzZXJpYWxpemVkRG9jdW1l",
                    "bnQYASABKAkiNgoUSXRlbUNvcHlEb2N1bWVudEl0ZW0SHgoWc2VyaWFsaXpl",
                    "ZERvY3VtZW50SXRlbRgBIAEoCSJgChJTZXRJbnZvaWNlUmVzcG9uc2USIwoI",
                    "aW52b2ljZXMYASADKAsyES5pbnZvaWNlcy5JbnZvaWNlEg8KB3N1Y2Nlc3MY",
                    "AiABKAgSFAoMZXJyb3JNZXNzYWdlGAMgASgJIkoKFENvbm5lY3RlZEludm9p",
                    "Y2VEYXRhEhQKDGRvY3VtZW50VHlwZRgBIAEoBRIOCgZudW1iZXIYAiABKAkS",
                    "DAoEeWVhchgDIAEoBSI1ChhTZXRMb3lhbGl0eVBvaW50c1JlcXVlc3QSGQoR",
                    "c2VyaWFsaXplZEludm9pY2UYASABKAkieAoOTG95YWxpdHlQb2ludHMSEgoK",
                    "Y3VzdG9tZXJJZBgBIAEoCRIXCg9zdGFydGluZ0JhbGFuY2UYAiABKAESEgoK",
                    "bmV3QmFsYW5jZRgDIAEoARIPCgdzdWNjZXNzGAQgASgIEhQKDGVycm9yTWVz",
                    "c2FnZRgFIAEoCSJICgtJbnZvaWNlSW5mbxIVCg1pbnZvaWNlTnVtYmVyGAEg",
                    "ASgFEgwKBHllYXIYAiABKAUSFAoMcGF5bWVudENvdW50GAMgASgFIjQKFlZh",
                    "bGlkYXRlSW52b2ljZVJlcXVlc3QSGgoSc2VyaWFsaXplZERvY3VtZW50GAEg",
                    "ASgJIj0KEUludm9pY2VWYWxpZGF0aW9uEg8KB2lzVmFsaWQYASABKAgSFwoP",
                    "dmFsaWRhdGlvbkVycm9yGAIgASgJMo0MCghJbnZvaWNlcxI/CgtHZXRJbnZv",
                    "aWNlcxIbLmludm9pY2VzLkdldEludm9pY2VSZXF1ZXN0GhEuaW52b2ljZXMu",
                    "SW52b2ljZTABEkkKC1NldEludm9pY2VzEhwuaW52b2ljZXMuU2V0SW52b2lj",
                    "ZXNSZXF1ZXN0GhwuaW52b2ljZXMuU2V0SW52b2ljZVJlc3BvbnNlElEKD1Nl",
                    "dFZvaWRJbnZvaWNlcxIgLmludm9pY2VzLlNldFZvaWRJbnZvaWNlc1JlcXVl",
                    "c3QaHC5pbnZvaWNlcy5TZXRJbnZvaWNlUmVzcG9uc2USYwoYU2V0RmlzY2Fs",
                    "aXphdGlvbkludm9pY2VzEikuaW52b2ljZXMuU2V0RmlzY2FsaXphdGlvbklu",
                    "dm9pY2VzUmVxdWVzdBocLmludm9pY2VzLlNldEludm9pY2VSZXNwb25zZRJZ",
                    "ChNTZXRSZWdpc3Rlckludm9pY2VzEiQuaW52b2ljZXMuU2V0UmVnaXN0ZXJJ",
                    "bnZvaWNlc1JlcXVlc3QaHC5pbnZvaWNlcy5TZXRJbnZvaWNlUmVzcG9uc2US",
                    "UAoSU2V0UGF5bWVudEludm9pY2VzEhwuaW52b2ljZXMuU2V0SW52b2ljZXNS",
                    "ZXF1ZXN0GhwuaW52b2ljZXMuU2V0SW52b2ljZVJlc3BvbnNlElIKFFNldFBy",
                    "aW50Q29weUludm9pY2VzEhwuaW52b2ljZXMuU2V0SW52b2ljZXNSZXF1ZXN0",
                    "GhwuaW52b2ljZXMuU2V0SW52b2ljZVJlc3BvbnNlElMKFVNldFRlY2hpY2Fs",
                    "Q29ycmVjdGlvbhIcLmludm9pY2VzLlNldEludm9pY2VzUmVxdWVzdBocLmlu",
                    "dm9pY2VzLlNldEludm9pY2VSZXNwb25zZRJ7Ch9HZXRNaXNzaW5nRmlzY2Fs",
                    "aXphdGlvbkludm9pY2VzEjAuaW52b2ljZXMuR2V0TWlzc2luZ0Zpc2NhbGl6",
                    "YXRpb25JbnZvaWNlc1JlcXVlc3QaJC5pbnZvaWNlcy5JbnZvaWNlRmlzY2Fs",
                    "aXphdGlvbkxvb2t1cDABEkwKEUdldEludm9pY2VzQnlEYWJsEiIuaW52b2lj",
                    "ZXMuR2V0SW52b2ljZXNCeURhYmxSZXF1ZXN0GhEuaW52b2ljZXMuSW52b2lj",
                    "ZTABElsKFEdldEl0ZW1Db3B5RG9jdW1lbnRzEiUuaW52b2ljZXMuR2V0SXRl",
                    "bUNvcHlEb2N1bWVudHNSZXF1ZXN0GhouaW52b2ljZXMuSXRlbUNvcHlEb2N1",
                    "bWVudDABEmcKGEdldEl0ZW1Db3B5RG9jdW1lbnRJdGVtcxIpLmludm9pY2Vz",
                    "LkdldEl0ZW1Db3B5RG9jdW1lbnRJdGVtc1JlcXVlc3QaHi5pbnZvaWNlcy5J",
                    "dGVtQ29weURvY3VtZW50SXRlbTABEl0KFUdldENvbm5lY3RlZERvY3VtZW50",
                    "cxImLmludm9pY2VzLkdldENvbm5lY3RlZERvY3VtZW50c1JlcXVlc3QaGi5p",
                    "bnZvaWNlcy5JdGVtQ29weURvY3VtZW50MAESQgoOU2VhcmNoSW52b2ljZXMS",
                    "Gy5pbnZvaWNlcy5HZXRJbnZvaWNlUmVxdWVzdBoRLmludm9pY2VzLkludm9p",
                    "Y2UwARJACgpHZXRJbnZvaWNlEh8uaW52b2ljZXMuR2V0RnVsbEludm9pY2VS",
                    "ZXF1ZXN0GhEuaW52b2ljZXMuSW52b2ljZRJRChFTZXRMb3lhbGl0eVBvaW50",
                    "cxIiLmludm9pY2VzLlNldExveWFsaXR5UG9pbnRzUmVxdWVzdBoYLmludm9p",
                    "Y2VzLkxveWFsaXR5UG9pbnRzEkwKD0dldEludm9pY2VzSW5mbxIgLmludm9p",
                    "Y2VzLkdldEludm9pY2VzSW5mb1JlcXVlc3QaFS5pbnZvaWNlcy5JbnZvaWNl",
                    "SW5mbzABElAKD1ZhbGlkYXRlSW52b2ljZRIgLmludm9pY2VzLlZhbGlkYXRl",
                    "SW52b2ljZVJlcXVlc3QaGy5pbnZvaWNlcy5JbnZvaWNlVmFsaWRhdGlvbkIV",
                    "qgISbW9qUE9TLmdSUEMuUHJvdG9zYgZwcm90bzM="));
            descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
                new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor },
                new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
                    new pbr::GeneratedClrTypeInfo(typeof(GetInvoiceRequest), GetInvoiceRequest.Parser, new[] { "Skip", "Take", "DateFrom", "DateTo", "FursNumber", "ElectronicDevice", "BusinessPremise", "IgnoreCreatedBy", "ReturnOtherRegisters", "SearchQuery" }, new[] { "Skip", "Take", "DateFrom", "DateTo", "FursNumber", "ElectronicDevice", "BusinessPremise", "IgnoreCreatedBy", "ReturnOtherRegisters", "SearchQuery" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(GetFullInvoiceRequest), GetFullInvoiceRequest.Parser, new[] { "Number", "Year", "BusinessPremise", "ElectronicDevice", "FursNumber" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(GetInvoicesByDablRequest), GetInvoicesByDablRequest.Parser, new[] { "BusinessPremise", "ElectronicDevice", "Number" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(GetItemCopyDocumentsRequest), GetItemCopyDocumentsRequest.Parser, new[] { "DocumentType", "LegalPersonId" }, new[] { "LegalPersonId" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(GetConnectedDocumentsRequest), GetConnectedDocumentsRequest.Parser, new[] { "ConnectedInvoiceData" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(GetItemCopyDocumentItemsRequest), GetItemCopyDocumentItemsRequest.Parser, new[] { "Document" }, new[] { "Document" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(SetInvoicesRequest), SetInvoicesRequest.Parser, new[] { "Invoice", "RequestInvoiceNumber" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(SetVoidInvoicesRequest), SetVoidInvoicesRequest.Parser, new[] { "Invoice" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(SetFiscalizationInvoicesRequest), SetFiscalizationInvoicesRequest.Parser, new[] { "Invoice" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(GetMissingFiscalizationInvoicesRequest), GetMissingFiscalizationInvoicesRequest.Parser, new[] { "Invoices" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(InvoiceFiscalizationLookup), InvoiceFiscalizationLookup.Parser, new[] { "Id", "Year", "InvoiceNumber", "BusinessPremiseId", "ElectronicDeviceId", "InternalInvoiceNumber" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(SetRegisterInvoicesRequest), SetRegisterInvoicesRequest.Parser, new[] { "Invoice" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(GetInvoicesInfoRequest), GetInvoicesInfoRequest.Parser, new[] { "DateFrom" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(Invoice), Invoice.Parser, new[] { "SerializedInvoice" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ItemCopyDocument), ItemCopyDocument.Parser, new[] { "SerializedDocument" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ItemCopyDocumentItem), ItemCopyDocumentItem.Parser, new[] { "SerializedDocumentItem" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(SetInvoiceResponse), SetInvoiceResponse.Parser, new[] { "Invoices", "Success", "ErrorMessage" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ConnectedInvoiceData), ConnectedInvoiceData.Parser, new[] { "DocumentType", "Number", "Year" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(SetLoyalityPointsRequest), SetLoyalityPointsRequest.Parser, new[] { "SerializedInvoice" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(LoyalityPoints), LoyalityPoints.Parser, new[] { "CustomerId", "StartingBalance", "NewBalance", "Success", "ErrorMessage" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(InvoiceInfo), InvoiceInfo.Parser, new[] { "InvoiceNumber", "Year", "PaymentCount" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ValidateInvoiceRequest), ValidateInvoiceRequest.Parser, new[] { "SerializedDocument" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(InvoiceValidation), InvoiceValidation.Parser, new[] { "IsValid", "ValidationError" }, null, null, null, null)
                }));
        }
    }
}

#endregion Designer generated code

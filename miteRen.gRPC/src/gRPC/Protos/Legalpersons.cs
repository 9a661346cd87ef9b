/*
 * Defines the wire schema for the "legalpersons" protobuf package and implements one of its
 * messages, LegalPersonsVATRequest, which carries a VAT string, an Id string and a UseVPI flag.
 * The static reflection class builds the file descriptor once from embedded Base64 data and
 * registers eleven message types against it. The message class reaches its own descriptor through
 * that shared registry by position. Serialization, size calculation and parsing must agree on the
 * same tags and the same rule of skipping default values, so a change to one of these methods
 * needs the same change in the others.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace miteRen.gRPC.Protos {

  /// <summary>Holder for reflection information generated from Protos/legalpersons.proto</summary>
  public static partial class LegalpersonsReflection {

    #region Descriptor
    /// <summary>File descriptor for Protos/legalpersons.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property runs the static constructor first, so the descriptor is always built
      // before any caller sees it.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once in the static constructor and never changed afterwards; every message
    /// Descriptor property reads through it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, on first use of the class, before any member is reached.
    /// </summary>
    static LegalpersonsReflection() {
      // The Base64 text is the serialized descriptor of the .proto file; changing it without
      // matching changes to the type list below breaks descriptor building.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChlQcm90b3MvbGVnYWxwZXJzb25zLnByb3RvEgxsZWdhbHBlcnNvbnMaH2dv",
            "b2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8iQQoWTGVnYWxQZXJzb25z",
            "VkFUUmVxdWVzdBILCgNWQVQYASABKAkSCgoCSWQYAiABKAkSDgoGVXNlVlBJ",
            "GAMgASgIIlEKGUxlZ2FsUGVyc29uQWR2YW5jZVJlcXVlc3QSCwoDVkFUGAEg",
            "ASgJEgoKAklkGAIgASgJEhsKE0FsbG93UmV0YWlsQWR2YW5jZXMYAyABKAgi",
            "RwoXTGVnYWxQZXJzb25zTmFtZVJlcXVlc3QSDAoETmFtZRgBIAEoCRIOCgZV",
            "c2VWUEkYAiABKAgSDgoGSXNDb2RlGAMgASgIIiIKFExlZ2FsUGVyc29uSWRS",
            "ZXF1ZXN0EgoKAklkGAEgASgJIosBChhBZHZhbmNlVmFsaWRhdGlvblJlcXVl",
            "c3QSCgoCSWQYASABKAkSFgoORGVsaXZlcnlOb3RlSWQYAiABKAkSGwoTQWxs",
            "b3dSZXRhaWxBZHZhbmNlcxgDIAEoCBIuCgtBZHZhbmNlSXRlbRgEIAMoCzIZ",
            "LmxlZ2FscGVyc29ucy5BZHZhbmNlSXRlbSLrBAoQTGVnYWxQZXJzb25zSXRl",
            "bRIKCgJJZBgBIAEoCRIMCgROYW1lGAIgASgJEg8KB0FkZHJlc3MYAyABKAkS",
            "FAoMU3RyZWV0TnVtYmVyGAQgASgJEhAKCFBvc3RDb2RlGAUgASgJEgwKBENp",
            "dHkYBiABKAkSEwoLQ291bnRyeUNvZGUYByABKAkSEQoJVmF0TnVtYmVyGAgg",
            "ASgJEhoKElJlZ2lzdHJhdGlvbk51bWJlchgJIAEoCRIUCgxWQVRMaWFiaWxp",
            "dHkYCiABKAgSHAoUSWRlbnRpZmljYXRpb25OdW1iZXIYCyABKAkSEgoKSUJB",
            "Tk51bWJlchgMIAEoCRITCgtQaG9uZU51bWJlchgNIAEoCRINCgVFTWFpbBgO",
            "IAEoCRILCgNHU00YDyABKAkSMgoEVHlwZRgQIAEoCzIfLmxlZ2FscGVyc29u",
            "cy5UeXBlT2ZMZWdhbFBlcnNvbkgAiAEBEhsKDlByaWNlU2VnbWVudElkGBEg",
            "ASgJSAGIAQESIQoUQWN0aW9uUHJpY2VTZWdtZW50SWQYEiABKAlIAogBARIc",
            "Cg9EaXNjb3VudEdyb3VwSWQYEyABKAlIA4gBARIiChVBY2NvdW50aW5nQm9v",
            "a0dyb3VwSWQYFCABKAlIBIgBARIUCgdDbGVya0lkGBUgASgJSAWIAQFCBwoF",
            "X1R5cGVCEQoPX1ByaWNlU2VnbWVudElkQhcKFV9BY3Rpb25QcmljZVNlZ21l",
            "bnRJZEISChBfRGlzY291bnRHcm91cElkQhgKFl9BY2NvdW50aW5nQm9va0dy",
            "b3VwSWRCCgoIX0NsZXJrSWQitwYKFkxlZ2FsUGVyc29uc1NlYXJjaEl0ZW0S",
            "CgoCSWQYASABKAkSDAoETmFtZRgCIAEoCRIPCgdBZGRyZXNzGAMgASgJEhQK",
            "DFN0cmVldE51bWJlchgEIAEoCRIQCghQb3N0Q29kZRgFIAEoCRIMCgRDaXR5",
            "GAYgASgJEhMKC0NvdW50cnlDb2RlGAcgASgJEhEKCVZhdE51bWJlchgIIAEo",
            "CRIaChJSZWdpc3RyYXRpb25OdW1iZXIYCSABKAkSFAoMVkFUTGlhYmlsaXR5",
            "GAogASgIEhQKDFJlc3BvbnNlVHlwZRgLIAEoCRIcChRJZGVudGlmaWNhdGlv",
            "bk51bWJlchgMIAEoCRISCgpJQkFOTnVtYmVyGA0gASgJEhMKC1Bob25lTnVt",
            "YmVyGA4gASgJEg0KBUVNYWlsGA8gASgJEgsKA0dTTRgQIAEoCRIZChFMb3lh",
            "bGl0eUNhcmRWYWxpZBgRIAEoCBIaChJMb3lhbGl0eUNhcmROdW1iZXIYEiAB",
            "KAkSEAoIRGlzY291bnQYEyABKAESKwoHQ291bnRyeRgUIAEoCzIVLmxlZ2Fs",
            "cGVyc29ucy5Db3VudHJ5SACIAQESMgoEVHlwZRgVIAEoCzIfLmxlZ2FscGVy",
            "c29ucy5UeXBlT2ZMZWdhbFBlcnNvbkgBiAEBEhsKDlByaWNlU2VnbWVudElk",
            "GBYgASgJSAKIAQESIQoUQWN0aW9uUHJpY2VTZWdtZW50SWQYFyABKAlIA4gB",
            "ARIcCg9EaXNjb3VudEdyb3VwSWQYGCABKAlIBIgBARIiChVBY2NvdW50aW5n",
            "Qm9va0dyb3VwSWQYGSABKAlIBYgBARIUCgdDbGVya0lkGBogASgJSAaIAQES",
            "GgoNUGF5bWVudEluRGF5cxgbIAEoBUgHiAEBQgoKCF9Db3VudHJ5QgcKBV9U",
            "eXBlQhEKD19QcmljZVNlZ21lbnRJZEIXChVfQWN0aW9uUHJpY2VTZWdtZW50",
            "SWRCEgoQX0Rpc2NvdW50R3JvdXBJZEIYChZfQWNjb3VudGluZ0Jvb2tHcm91",
            "cElkQgoKCF9DbGVya0lkQhAKDl9QYXltZW50SW5EYXlzIvoBCgtBZHZhbmNl",
            "SXRlbRIWCglBZHZhbmNlSWQYASABKAlIAIgBARIQCghJdGVtQ29kZRgCIAEo",
            "CRIWCg5JbnRlcm5hbE51bWJlchgDIAEoCRIMCgRZZWFyGAQgASgFEi0KBGRh",
            "dGUYBSABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wSAGIAQESEAoI",
            "UmVjaWV2ZWQYBiABKAESDAoEVXNlZBgHIAEoARIRCglBdmFpbGFibGUYCCAB",
            "KAESEwoLSXNXaG9sZXNhbGUYCSABKAgSDQoFVXNpbmcYCiABKAFCDAoKX0Fk",
            "dmFuY2VJZEIHCgVfZGF0ZSJHCgdDb3VudHJ5EgwKBENvZGUYASABKAkSDAoE",
            "TmFtZRgCIAEoCRIUCgxBYmJyZXZpYXRpb24YAyABKAkSCgoCRVUYBCABKAgi",
            "LQoRVHlwZU9mTGVnYWxQZXJzb24SCgoCSWQYASABKAkSDAoETmFtZRgCIAEo",
            "CSI7ChlBZHZhbmNlVmFsaWRhdGlvblJlc3BvbnNlEg0KBVZhbGlkGAEgASgI",
            "Eg8KB01lc3NhZ2UYAiABKAkywgUKD0xlZ2FsUGVyc29uc1JwYxJeChRHZXRM",
            "ZWdhbFBlcnNvbnNCeVZBVBIkLmxlZ2FscGVyc29ucy5MZWdhbFBlcnNvbnNW",
            "QVRSZXF1ZXN0Gh4ubGVnYWxwZXJzb25zLkxlZ2FsUGVyc29uc0l0ZW0wARJg",
            "ChVHZXRMZWdhbFBlcnNvbnNCeU5hbWUSJS5sZWdhbHBlcnNvbnMuTGVnYWxQ",
            "ZXJzb25zTmFtZVJlcXVlc3QaHi5sZWdhbHBlcnNvbnMuTGVnYWxQZXJzb25z",
            "SXRlbTABEmcKF1NlYXJjaExlZ2FsUGVyc29uc0J5VkFUEiQubGVnYWxwZXJz",
            "b25zLkxlZ2FsUGVyc29uc1ZBVFJlcXVlc3QaJC5sZWdhbHBlcnNvbnMuTGVn",
            "YWxQZXJzb25zU2VhcmNoSXRlbTABEmkKGFNlYXJjaExlZ2FsUGVyc29uc0J5",
            "TmFtZRIlLmxlZ2FscGVyc29ucy5MZWdhbFBlcnNvbnNOYW1lUmVxdWVzdBok",
            "LmxlZ2FscGVyc29ucy5MZWdhbFBlcnNvbnNTZWFyY2hJdGVtMAESWwoVR2V0",
            "QmFja2VuZExlZ2FsUGVyc29uEiIubGVnYWxwZXJzb25zLkxlZ2FsUGVyc29u",
            "SWRSZXF1ZXN0Gh4ubGVnYWxwZXJzb25zLkxlZ2FsUGVyc29uc0l0ZW0SUwoL",
            "R2V0QWR2YW5jZXMSJy5sZWdhbHBlcnNvbnMuTGVnYWxQZXJzb25BZHZhbmNl",
            "UmVxdWVzdBoZLmxlZ2FscGVyc29ucy5BZHZhbmNlSXRlbTABEmcKFEdldEFk",
            "dmFuY2VWYWxpZGF0aW9uEiYubGVnYWxwZXJzb25zLkFkdmFuY2VWYWxpZGF0",
            "aW9uUmVxdWVzdBonLmxlZ2FscGVyc29ucy5BZHZhbmNlVmFsaWRhdGlvblJl",
            "c3BvbnNlQhWqAhJtb2pQT1MuZ1JQQy5Qcm90b3NiBnByb3RvMw=="));
      // The dependency array supplies the Timestamp descriptor that the schema imports. The order
      // of the GeneratedClrTypeInfo entries sets the indexes used by each message's
      // MessageTypes[n] lookup. Each entry pairs a CLR type and its parser with its property
      // names, and where present the names of its oneofs, such as Type and PriceSegmentId on
      // LegalPersonsItem.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.LegalPersonsVATRequest), global::miteRen.gRPC.Protos.LegalPersonsVATRequest.Parser, new[]{ "VAT", "Id", "UseVPI" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.LegalPersonAdvanceRequest), global::miteRen.gRPC.Protos.LegalPersonAdvanceRequest.Parser, new[]{ "VAT", "Id", "AllowRetailAdvances" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.LegalPersonsNameRequest), global::miteRen.gRPC.Protos.LegalPersonsNameRequest.Parser, new[]{ "Name", "UseVPI", "IsCode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.LegalPersonIdRequest), global::miteRen.gRPC.Protos.LegalPersonIdRequest.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.AdvanceValidationRequest), global::miteRen.gRPC.Protos.AdvanceValidationRequest.Parser, new[]{ "Id", "DeliveryNoteId", "AllowRetailAdvances", "AdvanceItem" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.LegalPersonsItem), global::miteRen.gRPC.Protos.LegalPersonsItem.Parser, new[]{ "Id", "Name", "Address", "StreetNumber", "PostCode", "City", "CountryCode", "VatNumber", "RegistrationNumber", "VATLiability", "IdentificationNumber", "IBANNumber", "PhoneNumber", "EMail", "GSM", "Type", "PriceSegmentId", "ActionPriceSegmentId", "DiscountGroupId", "AccountingBookGroupId", "ClerkId" }, new[]{ "Type", "PriceSegmentId", "ActionPriceSegmentId", "DiscountGroupId", "AccountingBookGroupId", "ClerkId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.LegalPersonsSearchItem), global::miteRen.gRPC.Protos.LegalPersonsSearchItem.Parser, new[]{ "Id", "Name", "Address", "StreetNumber", "PostCode", "City", "CountryCode", "VatNumber", "RegistrationNumber", "VATLiability", "ResponseType", "IdentificationNumber", "IBANNumber", "PhoneNumber", "EMail", "GSM", "LoyalityCardValid", "LoyalityCardNumber", "Discount", "Country", "Type", "PriceSegmentId", "ActionPriceSegmentId", "DiscountGroupId", "AccountingBookGroupId", "ClerkId", "PaymentInDays" }, new[]{ "Country", "Type", "PriceSegmentId", "ActionPriceSegmentId", "DiscountGroupId", "AccountingBookGroupId", "ClerkId", "PaymentInDays" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.AdvanceItem), global::miteRen.gRPC.Protos.AdvanceItem.Parser, new[]{ "AdvanceId", "ItemCode", "InternalNumber", "Year", "Date", "Recieved", "Used", "Available", "IsWholesale", "Using" }, new[]{ "AdvanceId", "Date" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.Country), global::miteRen.gRPC.Protos.Country.Parser, new[]{ "Code", "Name", "Abbreviation", "EU" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.TypeOfLegalPerson), global::miteRen.gRPC.Protos.TypeOfLegalPerson.Parser, new[]{ "Id", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.AdvanceValidationResponse), global::miteRen.gRPC.Protos.AdvanceValidationResponse.Parser, new[]{ "Valid", "Message" }, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class LegalPersonsVATRequest : pb::IMessage<LegalPersonsVATRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Stays null until parsing meets a tag this message does not know. Those fields are then kept
    /// here so they survive a parse and re-serialize round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// One shared parser whose factory creates a fresh empty message for each parse; it is read
    /// through the Parser property.
    /// </summary>
    private static readonly pb::MessageParser<LegalPersonsVATRequest> _parser = new pb::MessageParser<LegalPersonsVATRequest>(() => new LegalPersonsVATRequest());
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<LegalPersonsVATRequest> Parser { get { return _parser; } }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 matches LegalPersonsVATRequest's position as the first entry in the type list
      // built by the static constructor; reordering that list would give this message another
      // type's descriptor.
      get { return global::miteRen.gRPC.Protos.LegalpersonsReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LegalPersonsVATRequest() {
      // OnConstruction is a partial method; if no other part of the class implements it, the C#
      // compiler removes this call.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LegalPersonsVATRequest(LegalPersonsVATRequest other) : this() {
      // Strings are immutable, so copying the references gives an independent copy of the field
      // values.
      vAT_ = other.vAT_;
      id_ = other.id_;
      useVPI_ = other.useVPI_;
      // Unknown fields are cloned instead of shared, so later merges into either message do not
      // change the other.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LegalPersonsVATRequest Clone() {
      return new LegalPersonsVATRequest(this);
    }

    /// <summary>Field number for the "VAT" field.</summary>
    public const int VATFieldNumber = 1;
    /// <summary>
    /// Defaults to an empty string, never null; an empty VAT is treated as "not set" when writing,
    /// sizing, hashing and merging.
    /// </summary>
    private string vAT_ = "";
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string VAT {
      get { return vAT_; }
      set {
        // CheckNotNull throws on null, which keeps the non-null rule that the Length checks
        // elsewhere rely on.
        vAT_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Id" field.</summary>
    public const int IdFieldNumber = 2;
    /// <summary>
    /// Same rule as VAT: empty means unset, and null is rejected by the setter.
    /// </summary>
    private string id_ = "";
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Id {
      get { return id_; }
      set {
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "UseVPI" field.</summary>
    public const int UseVPIFieldNumber = 3;
    /// <summary>
    /// False is the default and counts as unset, so a false value is never written to the wire.
    /// </summary>
    private bool useVPI_;
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool UseVPI {
      get { return useVPI_; }
      set {
        useVPI_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // Falls through to the typed overload; a non-matching type becomes null there and gives
      // false.
      return Equals(other as LegalPersonsVATRequest);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(LegalPersonsVATRequest other) {
      // Null compares unequal and the same instance compares equal before any field is checked.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (VAT != other.VAT) return false;
      if (Id != other.Id) return false;
      if (UseVPI != other.UseVPI) return false;
      // Messages with identical known fields still differ if they carry different unknown fields.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Fields at their default value are left out, so an empty message hashes to 1, in line with
      // Equals treating unset and default as the same.
      int hash = 1;
      if (VAT.Length != 0) hash ^= VAT.GetHashCode();
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (UseVPI != false) hash ^= UseVPI.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text for debugging and for the debugger display attribute on the class; it
      // is not a wire format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the buffer-based path, which calls InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 10 is field 1 with wire type 2, length-delimited: (1 << 3) | 2 = 10.
      if (VAT.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(VAT);
      }
      if (Id.Length != 0) {
        // Tag 18 is field 2, length-delimited: (2 << 3) | 2 = 18.
        output.WriteRawTag(18);
        output.WriteString(Id);
      }
      if (UseVPI != false) {
        // Tag 24 is field 3 with wire type 0, varint: (3 << 3) | 0 = 24.
        output.WriteRawTag(24);
        output.WriteBool(UseVPI);
      }
      // Unknown fields are written last, after the known ones, so a round trip keeps them.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // The total must equal the bytes that InternalWriteTo produces, using the same
      // default-skipping checks.
      int size = 0;
      if (VAT.Length != 0) {
        // Each tag here fits in one byte, so 1 is added to the length prefix plus the UTF-8 bytes
        // that ComputeStringSize returns.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(VAT);
      }
      if (Id.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (UseVPI != false) {
        // One byte for tag 24 plus one byte for the bool varint. For example, VAT "AB" with UseVPI
        // true gives (1 + 1 + 2) + (1 + 1) = 6.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(LegalPersonsVATRequest other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge can never reset VAT, Id or UseVPI back to
      // empty or false.
      if (other.VAT.Length != 0) {
        VAT = other.VAT;
      }
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.UseVPI != false) {
        UseVPI = other.UseVPI;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands off to the buffer-based path, which calls InternalMergeFrom below.
      input.ReadRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // A tag of 0 means the input is exhausted and ends the loop. Fields are assigned as they are
      // read, so a field that repeats on the wire keeps its last value.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 ends a group. Returning here lets this message be read inside an enclosing
      // group without consuming that group's end tag.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      // These cases must match the tags written in InternalWriteTo; a tag with the right field
      // number but another wire type falls to default.
      switch(tag) {
          default:
            // Unrecognized tags are stored rather than discarded, so data from a newer schema is
            // kept.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Assigning through the property applies the same non-null check used by callers.
            VAT = input.ReadString();
            break;
          }
          case 18: {
            Id = input.ReadString();
            break;
          }
          case 24: {
            UseVPI = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code

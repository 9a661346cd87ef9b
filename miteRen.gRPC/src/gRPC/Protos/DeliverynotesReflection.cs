#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;

namespace miteRen.gRPC.Protos {
  /// <summary>Holder for reflection information generated from Protos/deliverynotes.proto</summary>
  public static class DeliverynotesReflection {

    #region Descriptor
    /// <summary>File descriptor for Protos/deliverynotes.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before this getter's first use, so the field is already
      // assigned here. If that constructor threw, every access raises TypeInitializationException
      // instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// This field is assigned only in the static constructor and is never changed afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor once, under its own type-initialization lock, so
    /// concurrent first callers all see the same descriptor. Any exception here, from decoding or
    /// from descriptor building, leaves the whole class unusable for the rest of the process.
    /// </summary>
    static DeliverynotesReflection() {
      // The chunks are joined into one base64 string before decoding, so a split between chunks
      // carries no meaning. An edit that breaks base64 makes FromBase64String throw
      // FormatException. Bytes that no longer parse as a descriptor fail in FromGeneratedCode
      // instead.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChpQcm90b3MvZGVsaXZlcnlub3Rlcy5wcm90bxINZGVsaXZlcnlub3Rlcxof",
            "Z29vZ2xlL3Byb3RvYnVmL3RpbWVzdGFtcC5wcm90byKWAwoaR2V0RGVsaXZl",
            "cnlOb3RlSGVhZFJlcXVlc3QSEQoEc2tpcBgBIAEoBUgAiAEBEhEKBHRha2UY",
            "AiABKAVIAYgBARIxCghkYXRlRnJvbRgDIAEoCzIaLmdvb2dsZS5wcm90b2J1",
            "Zi5UaW1lc3RhbXBIAogBARIvCgZkYXRlVG8YBCABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuVGltZXN0YW1wSAOIAQESGwoOZG9jdW1lbnROdW1iZXIYBSABKAlI",
            "BIgBARIcCg9pZ25vcmVDcmVhdGVkQnkYBiABKAhIBYgBARIYCgtzZWFyY2hR",
            "dWVyeRgHIAEoCUgGiAEBEiAKE2FjY291bnRpbmdCb29rR3JvdXAYCCABKAlI",
            "B4gBAUIHCgVfc2tpcEIHCgVfdGFrZUILCglfZGF0ZUZyb21CCQoHX2RhdGVU",
            "b0IRCg9fZG9jdW1lbnROdW1iZXJCEgoQX2lnbm9yZUNyZWF0ZWRCeUIOCgxf",
            "c2VhcmNoUXVlcnlCFgoUX2FjY291bnRpbmdCb29rR3JvdXAi2AIKFkdldERl",
            "bGl2ZXJ5Tm90ZVJlcXVlc3QSEQoEc2tpcBgBIAEoBUgAiAEBEhEKBHRha2UY",
            "AiABKAVIAYgBARIxCghkYXRlRnJvbRgDIAEoCzIaLmdvb2dsZS5wcm90b2J1",
            "Zi5UaW1lc3RhbXBIAogBARIvCgZkYXRlVG8YBCABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuVGltZXN0YW1wSAOIAQESGwoOZG9jdW1lbnROdW1iZXIYBSABKAlI",
            "BIgBARIcCg9pZ25vcmVDcmVhdGVkQnkYBiABKAhIBYgBARIYCgtzZWFyY2hR",
            "dWVyeRgHIAEoCUgGiAEBQgcKBV9za2lwQgcKBV90YWtlQgsKCV9kYXRlRnJv",
            "bUIJCgdfZGF0ZVRvQhEKD19kb2N1bWVudE51bWJlckISChBfaWdub3JlQ3Jl",
            "YXRlZEJ5Qg4KDF9zZWFyY2hRdWVyeSJrCh5HZXRTcGVjaWZpY0RlbGl2ZXJ5",
            "Tm90ZVJlcXVlc3QSFgoOZG9jdW1lbnROdW1iZXIYASABKAkSFAoMZG9jdW1l",
            "bnRZZWFyGAIgASgFEhsKE2FjY291bnRpbmdCb29rR3JvdXAYAyABKAkibwoW",
            "U2V0RGVsaXZlcnlOb3RlUmVxdWVzdBIyCg1kZWxpdmVyeU5vdGVzGAEgAygL",
            "MhsuZGVsaXZlcnlub3Rlcy5EZWxpdmVyeU5vdGUSIQoZcmVxdWVzdERlbGl2",
            "ZXJ5Tm90ZU51bWJlchgCIAEoCCJgCh1TZXREZWxpdmVyeU5vdGVFZGl0aW5n",
            "UmVxdWVzdBIRCgliYWNrZW5kSWQYASABKAkSDAoEeWVhchgCIAEoBRINCgVm",
            "b3JjZRgDIAEoCBIPCgdlZGl0aW5nGAQgASgIIlwKF0dldERlbGl2ZXJ5Tm90",
            "ZVJlc3BvbnNlEjIKDWRlbGl2ZXJ5Tm90ZXMYASADKAsyGy5kZWxpdmVyeW5v",
            "dGVzLkRlbGl2ZXJ5Tm90ZRINCgV0b3RhbBgCIAEoBSJUCh9HZXRTcGVjaWZp",
            "Y0RlbGl2ZXJ5Tm90ZVJlc3BvbnNlEjEKDGRlbGl2ZXJ5Tm90ZRgBIAEoCzIb",
            "LmRlbGl2ZXJ5bm90ZXMuRGVsaXZlcnlOb3RlInQKF1NldERlbGl2ZXJ5Tm90",
            "ZVJlc3BvbnNlEjIKDWRlbGl2ZXJ5Tm90ZXMYASADKAsyGy5kZWxpdmVyeW5v",
            "dGVzLkRlbGl2ZXJ5Tm90ZRIPCgdzdWNjZXNzGAIgASgIEhQKDGVycm9yTWVz",
            "c2FnZRgDIAEoCSJHCh5TZXREZWxpdmVyeU5vdGVFZGl0aW5nUmVzcG9uc2US",
            "DwoHc3VjY2VzcxgBIAEoCBIUCgxlcnJvck1lc3NhZ2UYAiABKAkiLgoMRGVs",
            "aXZlcnlOb3RlEh4KFnNlcmlhbGl6ZWREZWxpdmVyeU5vdGUYASABKAkylQUK",
            "DURlbGl2ZXJ5Tm90ZXMSaQoUR2V0RGVsaXZlcnlOb3RlSGVhZHMSKS5kZWxp",
            "dmVyeW5vdGVzLkdldERlbGl2ZXJ5Tm90ZUhlYWRSZXF1ZXN0GiYuZGVsaXZl",
            "cnlub3Rlcy5HZXREZWxpdmVyeU5vdGVSZXNwb25zZRJhChBHZXREZWxpdmVy",
            "eU5vdGVzEiUuZGVsaXZlcnlub3Rlcy5HZXREZWxpdmVyeU5vdGVSZXF1ZXN0",
            "GiYuZGVsaXZlcnlub3Rlcy5HZXREZWxpdmVyeU5vdGVSZXNwb25zZRJwCg9H",
            "ZXREZWxpdmVyeU5vdGUSLS5kZWxpdmVyeW5vdGVzLkdldFNwZWNpZmljRGVs",
            "aXZlcnlOb3RlUmVxdWVzdBouLmRlbGl2ZXJ5bm90ZXMuR2V0U3BlY2lmaWNE",
            "ZWxpdmVyeU5vdGVSZXNwb25zZRJhChBTZXREZWxpdmVyeU5vdGVzEiUuZGVs",
            "aXZlcnlub3Rlcy5TZXREZWxpdmVyeU5vdGVSZXF1ZXN0GiYuZGVsaXZlcnlu",
            "b3Rlcy5TZXREZWxpdmVyeU5vdGVSZXNwb25zZRJ1ChZTZXREZWxpdmVyeU5v",
            "dGVFZGl0aW5nEiwuZGVsaXZlcnlub3Rlcy5TZXREZWxpdmVyeU5vdGVFZGl0",
            "aW5nUmVxdWVzdBotLmRlbGl2ZXJ5bm90ZXMuU2V0RGVsaXZlcnlOb3RlRWRp",
            "dGluZ1Jlc3BvbnNlEmoKGVNldFByaW50Q29weURlbGl2ZXJ5Tm90ZXMSJS5k",
            "ZWxpdmVyeW5vdGVzLlNldERlbGl2ZXJ5Tm90ZVJlcXVlc3QaJi5kZWxpdmVy",
            "eW5vdGVzLlNldERlbGl2ZXJ5Tm90ZVJlc3BvbnNlQhWqAhJtb2pQT1MuZ1JQ",
            "Qy5Qcm90b3NiBnByb3RvMw=="));
      // The Timestamp descriptor is the only dependency passed, so any type references in the
      // bytes must resolve within this file or within Timestamp. The outer GeneratedClrTypeInfo
      // passes null for file-level enums and extensions. Its array lists one entry per top-level
      // message, matched by position to the messages in the descriptor, so reordering these
      // entries binds types to the wrong messages. In each entry, the third argument maps fields
      // to property names in declaration order. The fourth lists oneof names: the first two
      // messages repeat their field names there because each field is a proto3 optional field with
      // its own synthetic oneof, eight for GetDeliveryNoteHeadRequest and seven for
      // GetDeliveryNoteRequest, which lacks AccountingBookGroup. The remaining messages pass null,
      // so their fields carry no presence tracking.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.GetDeliveryNoteHeadRequest), global::miteRen.gRPC.Protos.GetDeliveryNoteHeadRequest.Parser, new[]{ "Skip", "Take", "DateFrom", "DateTo", "DocumentNumber", "IgnoreCreatedBy", "SearchQuery", "AccountingBookGroup" }, new[]{ "Skip", "Take", "DateFrom", "DateTo", "DocumentNumber", "IgnoreCreatedBy", "SearchQuery", "AccountingBookGroup" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.GetDeliveryNoteRequest), global::miteRen.gRPC.Protos.GetDeliveryNoteRequest.Parser, new[]{ "Skip", "Take", "DateFrom", "DateTo", "DocumentNumber", "IgnoreCreatedBy", "SearchQuery" }, new[]{ "Skip", "Take", "DateFrom", "DateTo", "DocumentNumber", "IgnoreCreatedBy", "SearchQuery" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.GetSpecificDeliveryNoteRequest), global::miteRen.gRPC.Protos.GetSpecificDeliveryNoteRequest.Parser, new[]{ "DocumentNumber", "DocumentYear", "AccountingBookGroup" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.SetDeliveryNoteRequest), global::miteRen.gRPC.Protos.SetDeliveryNoteRequest.Parser, new[]{ "DeliveryNotes", "RequestDeliveryNoteNumber" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.SetDeliveryNoteEditingRequest), global::miteRen.gRPC.Protos.SetDeliveryNoteEditingRequest.Parser, new[]{ "BackendId", "Year", "Force", "Editing" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.GetDeliveryNoteResponse), global::miteRen.gRPC.Protos.GetDeliveryNoteResponse.Parser, new[]{ "DeliveryNotes", "Total" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.GetSpecificDeliveryNoteResponse), global::miteRen.gRPC.Protos.GetSpecificDeliveryNoteResponse.Parser, new[]{ "DeliveryNote" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.SetDeliveryNoteResponse), global::miteRen.gRPC.Protos.SetDeliveryNoteResponse.Parser, new[]{ "DeliveryNotes", "Success", "ErrorMessage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.SetDeliveryNoteEditingResponse), global::miteRen.gRPC.Protos.SetDeliveryNoteEditingResponse.Parser, new[]{ "Success", "ErrorMessage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::miteRen.gRPC.Protos.DeliveryNote), global::miteRen.gRPC.Protos.DeliveryNote.Parser, new[]{ "SerializedDeliveryNote" }, null, null, null, null)
          }));
    }

    #endregion
  }
}

#endregion Designer generated code

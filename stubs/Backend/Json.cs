// Stand-in for the back end: reads the fields of the JSON documents the client sends (invoices,
// delivery notes, register entries) without knowing their full shape.
using System.Text.Json.Nodes;

namespace Backend;

public static class Json
{
    public static JsonObject Parse(string json) => JsonNode.Parse(json) as JsonObject ?? new JsonObject();

    public static string Text(JsonObject o, string name) => o[name] is JsonValue v && v.TryGetValue<string>(out var t) ? t : "";

    public static int Int(JsonObject o, string name) => o[name] is JsonValue v && v.TryGetValue<int>(out var n) ? n : 0;

    public static decimal Decimal(JsonObject o, string name) => o[name] is JsonValue v && v.TryGetValue<decimal>(out var d) ? d : 0;

    public static DateTime Date(JsonObject o, string name) => o[name] is JsonValue v && v.TryGetValue<DateTime>(out var t) ? t : DateTime.MinValue;

    /// <summary>
    /// Writes the update's fields into the stored document whose Id is the update's idField (else
    /// its Id); false when there is none.
    /// </summary>
    public static bool Merge(List<string> documents, JsonObject update, string idField)
    {
        var id = Text(update, idField) is { Length: > 0 } byField ? byField : Text(update, "Id");
        var index = documents.FindIndex(d => Text(Parse(d), "Id") == id);
        if (index < 0)
            return false;
        var document = Parse(documents[index]);
        foreach (var (name, value) in update.Where(c => c.Key != "Id" && c.Key != idField).ToList())
            document[name] = value?.DeepClone();
        documents[index] = document.ToJsonString();
        return true;
    }

    /// <summary>Replaces the document with the same Id, or adds it.</summary>
    public static string Put(List<string> documents, JsonObject document)
    {
        var id = Text(document, "Id");
        documents.RemoveAll(d => Text(Parse(d), "Id") == id);
        var json = document.ToJsonString();
        documents.Add(json);
        return json;
    }
}

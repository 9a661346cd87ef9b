/*
 * Checks the tile schema validator, the resolver and the JSON form. Manual and Automatic give
 * their groups the fixed colours #000000 and #111111, so a resolved tile shows which group colour
 * it fell back to. BrokenSchemas holds one schema per rule the validator must reject with
 * InvalidOperationException. The resolution test shows an automatic group expanding to its item
 * group's items with colour overrides, and a manual group listing only the items it can find.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.TileSchemas;

namespace Common.Tests;

/// <summary>Tile schemas: the rules a saved layout must keep and how it turns into item tiles.</summary>
public class TileSchemaTests
{
    private static TileGroupDefinition Manual(string id, params TileDefinition[] tiles)
        => new() { Id = id, Name = id, Color = "#000000", Kind = TileGroupKind.Manual, Items = [.. tiles] };

    private static TileGroupDefinition Automatic(string id, string itemGroupId, params TileDefinition[] tiles)
        => new() { Id = id, Name = id, Color = "#111111", Kind = TileGroupKind.ItemGroup, ItemGroupId = itemGroupId, Items = [.. tiles] };

    [Fact]
    public void A_valid_schema_passes()
        => TileSchemaValidator.Validate(new TileSchemaDefinition
        {
            Groups = [Manual("g1", new TileDefinition { Id = "t1", ItemId = "A" }), Automatic("g2", "DRINKS", new TileDefinition { Id = "t2", ItemId = "B", Color = "#FF0000" })]
        });

    /// <summary>
    /// The array in each row becomes the whole group list of one schema.
    /// </summary>
    public static TheoryData<TileGroupDefinition[]> BrokenSchemas => new()
    {
        // group and tile IDs share one case-insensitive set
        new[] { Manual("x", new TileDefinition { Id = "X", ItemId = "A" }) },
        new[] { Manual("g1"), Manual("G1") },
        // a manual group may not reference an ERP item group
        new[] { new TileGroupDefinition { Id = "g", Name = "g", Color = "#000000", Kind = TileGroupKind.Manual, ItemGroupId = "DRINKS" } },
        // an automatic group needs its item group, and its tiles only override colours
        new[] { Automatic("g", " ") },
        new[] { Automatic("g", "DRINKS", new TileDefinition { Id = "t", ItemId = "A" }) },
        new[] { Manual("g", new TileDefinition { Id = "t", ItemId = "" }) },
    };

    [Theory]
    [MemberData(nameof(BrokenSchemas))]
    public void Broken_schemas_are_rejected(TileGroupDefinition[] groups)
        => Assert.Throws<InvalidOperationException>(() => TileSchemaValidator.Validate(new TileSchemaDefinition { Groups = [.. groups] }));

    [Fact]
    public void Groups_resolve_to_items_with_their_colours()
    {
        // Cola's group is written in lower case but still falls under the automatic DRINKS group,
        // so group matching ignores case.
        var cola = new ItemDto { Id = "COLA", Group = "drinks" };
        var water = new ItemDto { Id = "WATER", Group = "DRINKS" };
        var bread = new ItemDto { Id = "BREAD", Group = "FOOD" };
        var items = new List<ItemDto> { cola, water, bread };
        var map = items.ToDictionary(i => i.Id);
        // Traced result: the automatic group gives COLA and WATER. COLA takes #BBBBBB, the colour
        // of the second override, and WATER has no override, so it keeps the group's #111111. In
        // the manual group, BREAD's blank colour falls back to #000000, and GONE is missing from
        // the map, so it yields no tile.
        var schema = new TileSchemaDefinition
        {
            Groups =
            [
                Automatic("auto", "DRINKS", new TileDefinition { Id = "o1", ItemId = "cola", Color = "#AAAAAA" }, new TileDefinition { Id = "o2", ItemId = "COLA", Color = "#BBBBBB" }),
                Manual("manual", new TileDefinition { Id = "t1", ItemId = "BREAD", Color = " " }, new TileDefinition { Id = "t2", ItemId = "GONE" }),
            ]
        };

        var resolved = TileSchemaResolver.ResolveAll(schema, items, map).Select(r => (r.Group.Id, r.Item.Id, r.Color)).ToList();

        Assert.Equal(
            [("auto", "COLA", "#BBBBBB"), ("auto", "WATER", "#111111"), ("manual", "BREAD", "#000000")],
            resolved);
    }

    [Fact]
    public void Json_keeps_group_kinds_and_falls_back_to_tabbed_mode()
    {
        // The kind is written as the string itemGroup, not as a number, and the mode survives the
        // round trip.
        var json = TileSchemaJson.Serialize(new TileSchemaDefinition { Mode = TileSchemaModes.GroupNavigation, Groups = [Automatic("g", "DRINKS")] });
        Assert.Contains("\"itemGroup\"", json);

        var back = TileSchemaJson.Deserialize(json);
        Assert.Equal(TileSchemaModes.GroupNavigation, back.Mode);
        Assert.Equal(TileGroupKind.ItemGroup, back.Groups.Single().Kind);

        // An unknown mode number falls back to Tabbed, and blank text gives an empty schema. An
        // unknown kind string is not ignored, though: it throws a JsonException.
        Assert.Equal(TileSchemaModes.Tabbed, TileSchemaJson.Deserialize("{\"mode\":7,\"groups\":[]}").Mode);
        Assert.Empty(TileSchemaJson.Deserialize(" ").Groups);
        Assert.Throws<System.Text.Json.JsonException>(() => TileSchemaJson.Deserialize("{\"groups\":[{\"kind\":\"other\"}]}"));
    }
}

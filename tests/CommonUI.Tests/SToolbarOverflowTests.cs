/*
 * Renders a toolbar overflow menu that holds one button item in bUnit and drives it the way a user
 * would. The test opens the menu from its anchor button and clicks the listed entry. It then
 * checks that the entry's click handler ran once, that the item took its action id from the nested
 * ActionDefinition, and that the menu hid itself again.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Toolbar;

namespace CommonUI.Tests;

public class SToolbarOverflowTests
{
    [Fact]
    public void Menu_opens_on_its_button_runs_the_chosen_item_and_closes()
    {
        using var ctx = new BunitContext();
        var runs = 0;
        SToolbarItem? item = null;

        // The child tree is built by hand with RenderTreeBuilder, and its sequence numbers only
        // need to be distinct and increasing within each builder.
        var overflow = ctx.Render<SToolbarOverflow>(p => p
            .AddChildContent(b =>
            {
                b.OpenComponent<SToolbarItem>(0);
                b.AddComponentParameter(1, "Type", ToolBarItemType.Button);
                b.AddComponentParameter(2, "ChildContent", (RenderFragment)(c =>
                {
                    c.OpenComponent<ActionDefinition>(3);
                    c.AddComponentParameter(4, "ActionId", PosActionId.CopyItems);
                    c.CloseComponent();
                    c.OpenComponent<SWhiteButton>(5);
                    c.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => runs++));
                    c.AddComponentParameter(7, "ItemTemplate", (RenderFragment)(t => t.AddContent(8, "Copy items")));
                    c.CloseComponent();
                }));
                // Captures the rendered SToolbarItem so the test can read its ActionId after the
                // click.
                b.AddComponentReferenceCapture(9, r => item = (SToolbarItem)r);
                b.CloseComponent();
            }));

        // The hidden state is read from the list's inline style, so these checks depend on the
        // literal text display:none.
        Assert.Contains("display:none", overflow.Find("ul").GetAttribute("style"));
        overflow.Find("button.k-overflow-anchor").Click();
        Assert.DoesNotContain("display:none", overflow.Find("ul").GetAttribute("style"));

        var entry = overflow.Find("li.k-menu-item button");
        Assert.Contains("Copy items", entry.TextContent);
        entry.Click();

        Assert.Equal(1, runs);
        Assert.Equal(PosActionId.CopyItems, item!.ActionId);
        Assert.Contains("display:none", overflow.Find("ul").GetAttribute("style"));
    }
}

using Bunit;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.UI.Shared.Components.Grid;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace CommonUI.Tests;

public class SGridTests
{
    private sealed class KeyLocalizer() : CommonLocalizer(null!)
    {
        public override string Get(string key, params object[] arguments) => key;
    }

    public record Row(int Id, string Name);

    [Fact]
    public void Shows_the_rows_OnRead_returns_and_reads_the_next_page()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddSingleton<CommonLocalizer>(new KeyLocalizer());
        var all = Enumerable.Range(1, 25).Select(i => new Row(i, $"Row {i}")).ToList();
        var requestedPages = new List<int>();

        var grid = ctx.Render<SGrid<Row>>(p => p
            .Add(g => g.Pageable, true)
            .Add(g => g.PageSize, 10)
            .Add(g => g.OnRead, EventCallback.Factory.Create<GridReadEventArgs>(this, (GridReadEventArgs args) =>
            {
                requestedPages.Add(args.Request.Page);
                var result = all.ToDataSourceResult(args.Request);
                args.Data = result.Data;
                args.Total = result.Total;
            }))
            .Add(g => g.GridColumns, (RenderFragment)(b =>
            {
                b.OpenComponent<GridColumn>(0);
                b.AddComponentParameter(1, "Field", nameof(Row.Name));
                b.CloseComponent();
            })));

        grid.WaitForAssertion(() => Assert.Equal(10, grid.FindAll("tbody tr").Count));
        Assert.Contains("Row 1", grid.Find("tbody tr").TextContent);

        grid.FindAll(".k-pager button").First(b => b.TextContent == "3").Click();

        grid.WaitForAssertion(() => Assert.Equal(5, grid.FindAll("tbody tr").Count));
        Assert.Contains("Row 21", grid.Find("tbody tr").TextContent);
        Assert.Equal(new[] { 1, 3 }, requestedPages);
    }
}

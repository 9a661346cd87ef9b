/*
 * Renders LegalPersonOutdated for a stored partner and a business directory entry. It reads the
 * elements with the underline class, which mark the fields where the two differ.
 */
using Bunit;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;

namespace Shared.Tests;

public class LegalPersonOutdatedTests
{
    private static IRenderedComponent<LegalPersonOutdated> Render(LegalPersonInfoDto selected, BusinessDirectoryDto directory)
    {
        // Only ClientLocalizer is registered, so the component's labels render as their keys.
        var ctx = new BunitContext();
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        return ctx.Render<LegalPersonOutdated>(p => p
            .Add(c => c.SelectedPartner, selected)
            .Add(c => c.VPIPartner, directory));
    }

    [Fact]
    public void Only_the_fields_that_differ_from_the_directory_are_marked()
    {
        // "Main 5, 1000 Ljubljana" on both sides (street number and city folded into the
        // directory's address and postal code); only the name differs.
        var cut = Render(
            new LegalPersonInfoDto { Name = "Acme", Address = "Main", StreetNumber = "5", PostCode = "1000", City = "Ljubljana", VatNumber = "SI123" },
            new BusinessDirectoryDto { ShortName = "Acme d.o.o.", Address = "Main 5", PostalCode = "1000 Ljubljana", TaxNumber = "SI123" });

        var marked = cut.FindAll(".underline").Select(e => e.TextContent.Trim()).ToList();
        // Only the name differs, so exactly the two name texts are underlined, the stored one
        // first and the directory one second; the matching VAT number is still shown.
        Assert.Equal(["Acme", "Acme d.o.o."], marked);
        Assert.Contains("SI123", cut.Markup);
    }

    [Fact]
    public void A_partner_missing_from_the_directory_is_marked_everywhere()
    {
        // Without a directory entry every compared field counts as different, so four underlined
        // elements are expected.
        var cut = Render(
            new LegalPersonInfoDto { Name = "Acme", Address = "Main", StreetNumber = "", PostCode = "1000", City = "Ljubljana", VatNumber = "SI123" },
            null!);

        Assert.Equal(4, cut.FindAll(".underline").Count);
    }
}

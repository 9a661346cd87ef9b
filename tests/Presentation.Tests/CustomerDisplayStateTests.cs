/*
 * Checks two paths of the customer display. The first activates a manifest on
 * CustomerDisplayStateService and reads back the ResolvedUrl each item gets: package files map
 * under a per-revision local address, URL items keep their URL, and a package item with no path
 * gets none. It also counts Changed raises across Activate and Disable. The second gives
 * PosDisplayService a display whose Write calls are captured as bytes, so the output of
 * initialisation can be decoded and compared.
 */
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using miteRen.Common.DTOs.CustomerDisplay;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.CustomerDisplay;

namespace Presentation.Tests;

/// <summary>The customer display: activating a package resolves where each item is loaded from.</summary>
public class CustomerDisplayStateTests
{
    [Fact]
    public void Activate_resolves_package_files_under_the_package_folder_and_keeps_external_urls()
    {
        var state = new CustomerDisplayStateService();
        var changes = 0;
        // Counts every Changed raise; the last assertion expects exactly two across Activate and
        // Disable.
        state.Changed += (_, _) => changes++;
        var manifest = new CustomerDisplayManifestDto
        {
            Revision = 7,
            Items =
            [
                new CustomerDisplayItemDto { Source = CustomerDisplaySourceType.Package, PackagePath = @"media\promo 1.png" },
                new CustomerDisplayItemDto { Source = CustomerDisplaySourceType.Url, Url = "https://example.test/a.html" },
                new CustomerDisplayItemDto { Source = CustomerDisplaySourceType.Package },
            ]
        };

        // The folder ends with a separator and its last segment is the revision. The expected URL
        // below carries that 7, and the package path has its backslash turned into a slash while
        // the space stays as it is.
        state.Activate("C1", Path.Combine(Path.GetTempPath(), "CustomerDisplay", "C1", "7") + Path.DirectorySeparatorChar, manifest);

        Assert.Equal("https://customer-display.local/7/media/promo 1.png", manifest.Items[0].ResolvedUrl);
        Assert.Equal("https://example.test/a.html", manifest.Items[1].ResolvedUrl);
        Assert.Null(manifest.Items[2].ResolvedUrl);
        Assert.True(state.Enabled);
        Assert.Equal(7, state.Revision);

        state.Disable();
        Assert.False(state.Enabled);
        // Disable clears Enabled but keeps the CompanyId from the earlier activation.
        Assert.Equal("C1", state.CompanyId);
        Assert.Equal(2, changes);
    }

    [Fact]
    public async Task Pole_display_without_a_clock_command_shows_its_text_padded_to_the_line()
    {
        var sent = new List<byte>();
        // Only byte arrays passed to Write are recorded; every other call returns null.
        var display = Empty.Of<IEscPosDisplay>((m, a) => { if (m.Name == "Write" && a![0] is byte[] b) sent.AddRange(b); return null; });
        var service = new PosDisplayService(display, null!,
            new JsonStringLocalizerFactory(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()))), Empty.Of<ICommonParametersLoader>());
        // The empty SetTimeCommand is the no-clock case the test name refers to.
        var settings = new PosHardwareDisplaySettings { SetTimeCommand = "", DefaultText1 = "Hvala" };

        Assert.True(await service.InitializeDisplay(new PosHardwareDto { DeviceType = PosDeviceType.POSDisplay, Settings = JsonSerializer.Serialize(settings) }));

        // Latin-1 maps each byte to one char, so the expected tail is byte 0x0C followed by the
        // default text padded to 20 characters.
        Assert.EndsWith("\x0C" + "Hvala".PadRight(20), Encoding.Latin1.GetString(sent.ToArray()));
    }
}

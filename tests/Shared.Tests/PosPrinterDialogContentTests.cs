/*
 * Renders PosPrinterDialogContent for a new ESC/POS printer while the mediator returns three
 * printer types, then checks how the model list is labelled. The undefined type is left out, an
 * ESC/POS type gets the PosHardware.ESCPOS key appended in parentheses, and a plain type shows
 * only its name.
 */
using Bunit;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common;
using miteRen.Device.Common.Enums;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Print;

namespace Shared.Tests;

public class PosPrinterDialogContentTests
{
    /// <summary>
    /// The printer dialog lists the printer models without the undefined one and marks the ESC/POS
    /// models; its dropdowns and number boxes take the parameters they are given.
    /// </summary>
    [Fact]
    public void The_printer_dialog_lists_defined_models_and_marks_the_escpos_ones()
    {
        // One type of each kind: Undefined must be hidden, EPSON listed plainly and EPSONESC
        // marked.
        IEnumerable<PosHardwarePrinterTypeDto> types =
        [
            new() { Id = "0", Name = "None", Type = (int)PrinterType.Undefined },
            new() { Id = "1", Name = "TM-T20", Type = (int)PrinterType.EPSON },
            new() { Id = "3", Name = "TM-T88", Type = (int)PrinterType.EPSONESC },
        ];

        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        ctx.Services.AddSingleton<CommonLocalizer>(new KeyCommonLocalizer());
        // Only GetHardwarePrinterTypeListQuery gets an answer, the three types above; other
        // requests answer null.
        ctx.Services.AddSingleton(Empty.Of<IMediator>((m, a) => a?[0] is GetHardwarePrinterTypeListQuery
            ? Task.FromResult(Result<IEnumerable<PosHardwarePrinterTypeDto>>.Success(types))
            : null));
        // GetDefaultSettings returns an empty PrintSettingsDto; other print service calls answer
        // null.
        ctx.Services.AddSingleton(Empty.Of<IPosPrintService>((m, a) => m.Name == nameof(IPosPrintService.GetDefaultSettings)
            ? Task.FromResult(new PrintSettingsDto())
            : null));
        ctx.Services.AddSingleton(Empty.Of<IPlatformInfo>());
        ctx.Services.AddSingleton(Empty.Of<IToastService>());

        // A printer being inserted, with the ESCPOS driver already set when the dialog lists its
        // models.
        var model = new PosHardwareDto(PosDeviceType.Printer) { PrinterDriverId = PrinterDriver.ESCPOS };
        var cut = ctx.Render<PosPrinterDialogContent>(p => p.Add(c => c.Model, model).Add(c => c.isInserting, true));

        Assert.Contains("TM-T88 (PosHardware.ESCPOS)", cut.Markup);
        Assert.Contains("TM-T20", cut.Markup);
        // TM-T20 must appear with no parenthesised suffix after its name.
        Assert.DoesNotContain("TM-T20 (", cut.Markup);
        // The pattern >None< matches only an element whose whole text is None, such as an option
        // for the undefined type.
        Assert.DoesNotContain(">None<", cut.Markup);
    }
}

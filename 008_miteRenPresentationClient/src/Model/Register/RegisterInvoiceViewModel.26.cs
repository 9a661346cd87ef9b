using System.IO.Compression;
using AutoMapper;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.Graphics;
using miteRen.Common;
using miteRen.Common.Constants;
using miteRen.Common.Constants.Document;
using miteRen.Common.Dispatchers;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.Models.Localization.Settings.Header;
using miteRen.Common.Proxies;
using miteRen.Core.Application.Client.Features;
using miteRen.Core.Application.Client.Features.Document.Commands;
using miteRen.Core.Application.Client.Features.Document.Mediator;
using miteRen.Core.Application.Client.Features.Document.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.FiscalizationQueue.Mediator;
using miteRen.Core.Application.Client.Features.FURS.Builders;
using miteRen.Core.Application.Client.Features.FURS.Mediator;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.PosHardware.Services;
using miteRen.Core.Application.Client.Features.PosTerminalSetting.Mediator;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Features.Reports.Service;
using miteRen.Core.Hardware.Clients;
using miteRen.Core.Hardware.Common.DTOs.PrinterSettings;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Helpers;
using miteRen.Presentation.Client.Model.Document;
using miteRen.Presentation.Client.Model.Register.Popups;
using miteRen.Presentation.Client.Model.Register.Popups.Confirm.IssuedInvoice;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Presentation.Client.Shared.Components.Invoice.Popups;
using miteRen.Presentation.Client.Shared.Components.Reports.Invoice;

namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// Screen model for invoices at the register. It gets item and header handling from
/// RegisterBaseItemViewModel, typed to RegisterInvoice, RegisterInvoiceItem and
/// RegisterInvoiceHeaderViewModel. It also acts as the draft store for the same document and item
/// types, so an unfinished invoice can be saved and resumed later. The type arguments of the base
/// class and of IDraftDocumentService must stay the same, or drafts would no longer match the
/// documents this screen edits.
/// </summary>
public class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
}

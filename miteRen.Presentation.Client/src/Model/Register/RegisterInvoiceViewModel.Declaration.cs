using System.IO.Compression;
using AutoMapper;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.Graphics;
using miteRen.Common;
using miteRen.Common.Constants;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Helpers;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Invoice;

namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// Screen model for invoices at the register. It gets item and header handling from
/// RegisterBaseItemViewModel, typed to RegisterInvoice, RegisterInvoiceItem and
/// RegisterInvoiceHeaderViewModel. It also acts as the draft store for the same document and item
/// types, so an unfinished invoice can be saved and resumed later. The type arguments of the base
/// class and of IDraftDocumentService must stay the same, or drafts would no longer match the
/// documents this screen edits.
/// </summary>
public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
}

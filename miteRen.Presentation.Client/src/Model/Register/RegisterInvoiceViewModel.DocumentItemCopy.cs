/*
 * Copies the lines of another document into the invoice being edited. The source lines come from
 * the mediator as an async stream, which is read to the end before anything changes. If the source
 * document names a different customer, that customer is looked up and made the invoice's partner.
 * Each line is then matched to a catalogue item, from the cache or else from the backend, and
 * added with the source's price, discount, VAT rate and a link back to the source document. A gRPC
 * error while reading the stream cancels the whole copy, while a missing catalogue item skips only
 * that line.
 */
using Grpc.Core;

using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.CodeTable.Commands;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;

using AutoMapper;

using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel :
    RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    public async Task CopyDocumentItems(ItemCopyDocumentDto document)
    {
        GetItemCopyDocumentItemsQuery query = new()
        {
            Document = document
        };

        // A null response or null Data leaves items empty, so the method then does nothing.
        Result<IAsyncEnumerable<InvoiceItemDto>> response = await Mediator.Send(query);
        List<InvoiceItemDto> items = [];

        if (response?.Data is not null)
        {
            // The stream is drained before the invoice is touched, so an RpcException part way
            // through drops the lines already read and leaves the invoice unchanged.
            try
            {
                await foreach (InvoiceItemDto? item in response.Data)
                {
                    items.Add(item);
                }
            }
            catch (RpcException ex)
            {
                await DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextError(), ex.Status.Detail, "OK");
                return;
            }
        }

        if (items.Any())
        {
            // The customer is replaced only when the source's customer id differs from the
            // invoice's and the source carries at least one of name, VAT or id. For example, a
            // source with only a name "X" and a different id is still resolved by name.
            if (Document.CustomerId != document.DocumentCustomerId && (!string.IsNullOrEmpty(document.DocumentCustomerName) || !string.IsNullOrEmpty(document.DocumentCustomerVAT) || !string.IsNullOrEmpty(document.DocumentCustomerId)))
            {
                LegalPersonDto? legalPerson = null;

                // Lookups are tried in the order VAT, then backend id, then name, and the first
                // match of a search is used.
                if (!string.IsNullOrEmpty(document.DocumentCustomerVAT))
                {
                    GetLegalPersonByVATQuery request = new()
                    {
                        VAT = document.DocumentCustomerVAT,
                        UseVPI = false
                    };

                    Result<List<LegalPersonSearchDto>> result = await Mediator.Send(request);

                    if (result is not null && result.Succeeded && result.Data is not null)
                    {
                        legalPerson = result.Data.FirstOrDefault();
                    }
                }
                else if (!string.IsNullOrEmpty(document.DocumentCustomerId))
                {
                    GetBackendLegalPersonQuery request = new()
                    {
                        Id = document.DocumentCustomerId
                    };

                    var result = await Mediator.Send(request);

                    legalPerson = result.Data;
                }
                else
                {
                    GetLegalPersonByNameQuery request = new()
                    {
                        Name = document.DocumentCustomerName
                    };

                    Result<List<LegalPersonSearchDto>> result = await Mediator.Send(request);

                    if (result is not null && result.Succeeded && result.Data is not null)
                    {
                        legalPerson = result.Data.FirstOrDefault();
                    }
                }

                if (legalPerson is not null)
                {
                    // The partner's discount is set to zero, and line discounts are taken from the
                    // source items below.
                    legalPerson.Discount = 0;
                }

                // When no partner was found, legalPerson is null, the mapping gives null and the
                // else branch builds a NotFound entry from the source's address, name and VAT.
                var legalPersonSearch = Mapper.Map<LegalPersonSearchDto>(legalPerson);

                if (legalPersonSearch != null)
                {
                    legalPersonSearch.ResponseType = LegalPersonResponse.LocalDB;
                }
                else
                {
                    legalPersonSearch = new LegalPersonSearchDto
                    {
                        Address = document.DocumentCustomerAddress,
                        Name = document.DocumentCustomerName,
                        VatNumber = document.DocumentCustomerVAT,
                        ResponseType = LegalPersonResponse.NotFound
                    };

                    // legalPerson now refers to the same NotFound object, so the later steps also
                    // run for a customer that exists only on the source document.
                    legalPerson = legalPersonSearch;
                }


                Document.LegalPerson = legalPerson;

                SetDocumentDtoLegalPerson(Document, legalPersonSearch);

                // The partner is added to the search control's list before SetPartner is called
                // with it, and SetPartner's result becomes the invoice's partner.
                if (LegalPersonSearch is not null && legalPerson is not null)
                {
                    LegalPersonSearch.Partners.Add(Mapper.Map<LegalPersonInfoDto>(legalPerson));

                    Document.LegalPerson = await LegalPersonSearch.SetPartner(legalPersonSearch, true, true);

                    // Except during a technical correction, the chosen partner is saved to the
                    // invoice. Its ResponseType is set back to the lookup's value first, and the
                    // cast expects SetPartner to return a LegalPersonSearchDto.
                    if (!RegisterStateViewModel.IsTechnicalCorrection && Document.LegalPerson is not null)
                    {
                        ((LegalPersonSearchDto)Document.LegalPerson).ResponseType = legalPersonSearch.ResponseType;

                        var personInvoice = Mapper.Map<LegalPersonInfoDto>(Document.LegalPerson);

                        personInvoice.SelectionType = LegalPersonSelectionType.Normal;

                        UpdateInvoiceLegalPersonCommand request = new()
                        {
                            Id = Document.Id,
                            Person = personInvoice
                        };

                        await Mediator.Send(request);
                    }
                }
            }

            foreach (InvoiceItemDto item in items)
            {
                // Cached items are matched by comparing their Id with the source line's ItemCode.
                ItemDto? searchItem = CodeTableCacheService.Items.FirstOrDefault(x => x.Id == item.ItemCode);

                if (searchItem == null)
                {
                    GetItemQuery itemQuery = new()
                    {
                        ItemCode = item.ItemCode
                    };

                    var searchResult = await Mediator.Send(itemQuery);

                    if (searchResult is not null && searchResult.Succeeded && searchResult.Data is not null)
                    {
                        searchItem = searchResult.Data;

                        // An item found only on the backend is inserted, so the same code can be
                        // found without the backend query next time.
                        InsertItemCommand InsertCommand = new()
                        {
                            Item = searchItem
                        };

                        await Mediator.Send(InsertCommand);
                    }
                }

                if (searchItem is not null)
                {
                    // A copy is edited, so the source-specific price, serial and link fields never
                    // change the cached item.
                    var addItem = searchItem.CopyProperties<ItemDto>();

                    addItem.Price = item.BasePrice;
                    addItem.DiscountPercent = item.DiscountPercent ?? 0;
                    addItem.ConnectedDocumentConsecutiveNr = item.ConsecutiveNr;
                    addItem.ConnectedDocumentNumber = document.DocumentNumber;
                    addItem.ConnectedDocumentYear = document.DocumentYear;
                    addItem.ConnectedDocumentType = document.DocumentType;
                    addItem.VATRateId = item.VATRateId;
                    // SmallAdjustment is true exactly when the source line has a small-adjustment
                    // VAT rate id.
                    addItem.SmallAdjustment = string.IsNullOrEmpty(item.SmallAdjustmentVATRateId) ? false : true;
                    addItem.SerialNumber = item.SerialNumber;
                    addItem.ItemDiscountSource = ItemPriceSourceEnum.Document;

                    // When the mode is stricter than Optional and no serial came with the line,
                    // the user is asked for one. Cancelling skips only this line, and the loop
                    // goes on to the next.
                    if (addItem.SerialNumberMode > SerialNumberMode.Optional && string.IsNullOrEmpty(addItem.SerialNumber))
                    {
                        var (result, ids) = await PosDialogService.GetSerialNumberDialog(addItem, CommonParameters.SerialNumberControl, null);

                        addItem.SerialNumber = ids;

                        if (!result)
                        {
                            continue;
                        }
                    }

                    await AddInvoiceItem(addItem, item.Description, item.Quantity, item.BasePrice, false, false, false);
                }
                else
                {
                    // An unresolved code is reported with its code and name, and the remaining
                    // lines are still copied.
                    await DialogProxyService.ShowMessageBox(Loc.GetInvoicesInvoiceItemCopyDocumentItemNotFoundTitle(), Loc.GetInvoicesInvoiceItemCopyDocumentItemNotFound($"({item.ItemCode}) {item.Name}"), "OK");
                }
            }
        }
    }
}

/*
 * Test page for looking up business partners by tax number or by transaction account through
 * MediatR queries, rendered only when a POS device context is present. Two text boxes hold the
 * search inputs, and each Search button runs the matching query, replacing the shared partners
 * list on success or setting searchError on failure. Results appear as numbered partner blocks
 * with address, postal code, tax number and any transaction accounts, followed by an error alert
 * when searchError is non-empty.
 */
using System.Linq.Expressions;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;
using miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;
using miteRen.Presentation.Client.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Pages.Test;

[Route("/vpitest")]
public class VPITest : ComponentBase
{
    /// <summary>
    /// Bound two-way to the tax number text box; SearchTaxNumber reads it.
    /// </summary>
    private string taxNumber { get; set; } = string.Empty;
    /// <summary>
    /// Bound to the transaction account text box and sent unchanged as the account query.
    /// </summary>
    private string transactionAccount { get; set; } = string.Empty;
    [CascadingParameter]
    public AppContextProvider AppContext { get; set; }
    [Inject]
    private IMediator Mediator { get; set; }
    /// <summary>
    /// Shared by both searches: whichever search succeeds last replaces it, and a failed search
    /// leaves the previous results displayed.
    /// </summary>
    private List<BusinessDirectoryDto> partners = new List<BusinessDirectoryDto>();
    /// <summary>
    /// Cleared by every successful search and set on failure, so at most the latest error is shown.
    /// </summary>
    private string searchError = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h1>VPI TEST</h1>");

        // A null AppContext, a null Context or HasContext false all count as missing; only the
        // heading and warning render, and the early return skips the search forms.
        if (AppContext?.Context?.HasContext != true)
        {
            builder.AddMarkupContent(1, "<div class=\"alert alert-danger\" role=\"alert\">\r\n        Please select PosDevice! (AppContext is missing) <br>\r\n        ... Go to \"App startup\" menu ...\r\n     </div>");
            return;
        }

        builder.AddMarkupContent(2, "<h3>Tax number</h3>\r\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "float:left; margin: 20px;");
        builder.AddMarkupContent(5, "<span>Tax number</span>\r\n        ");
        builder.OpenComponent<TelerikTextBox>(6);
        builder.AddComponentParameter(7, "Title", "Tax number");
        builder.AddComponentParameter(8, "Value", taxNumber);
        // Value, ValueChanged and ValueExpression together give the text box two-way binding to
        // taxNumber; ValueChanged updates the field and the callback re-renders with the new
        // value.
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { taxNumber = value; }));
        builder.AddComponentParameter(10, "ValueExpression", (Expression<Func<string>>)(() => taxNumber));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<TelerikButton>(12);
        builder.AddComponentParameter(13, "ThemeColor", "primary");
        // The lambda calls an async void method, so the click's automatic re-render happens when
        // the method first awaits, before the query ends; the method therefore calls
        // StateHasChanged itself when the search finishes.
        builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchTaxNumber()));
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(button =>
        {
            button.AddContent(16, "Search");
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(17, "<h3>Transaction account</h3>\r\n    ");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "style", "float:left; margin: 20px;");
        builder.AddMarkupContent(20, "<span>Transaction account</span>\r\n        ");
        builder.OpenComponent<TelerikTextBox>(21);
        builder.AddComponentParameter(22, "Title", "Transaction account");
        builder.AddComponentParameter(23, "Value", transactionAccount);
        builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { transactionAccount = value; }));
        builder.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => transactionAccount));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<TelerikButton>(27);
        builder.AddComponentParameter(28, "ThemeColor", "primary");
        builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchTransactionAccount()));
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(button =>
        {
            button.AddContent(31, "Search");
        }));
        builder.CloseComponent();

        if (partners != null)
        {
            // index counts from 1 for the "Partner n" headings; sequence numbers repeat on every
            // iteration, which Blazor accepts because they identify the source position, not the
            // item.
            int index = 0;
            foreach (BusinessDirectoryDto partner in partners)
            {
                index++;
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "style", "margin-top: 50px");
                builder.OpenElement(34, "h1");
                builder.AddContent(35, "Partner ");
                builder.AddContent(36, index);
                builder.CloseElement();
                builder.OpenElement(38, "label");
                builder.AddContent(39, partner.FullName);
                builder.CloseElement();
                builder.AddMarkupContent(40, "<br>\r\n                ");
                builder.OpenElement(41, "label");
                builder.AddContent(42, partner.Address);
                builder.CloseElement();
                builder.AddMarkupContent(43, "<br>\r\n                ");
                builder.OpenElement(44, "label");
                builder.AddContent(45, partner.PostalCode);
                builder.CloseElement();
                builder.AddMarkupContent(46, "<br>\r\n                ");
                builder.OpenElement(47, "label");
                builder.AddContent(48, "Tax number: ");
                builder.AddContent(49, partner.TaxNumber);
                builder.CloseElement();
                builder.AddMarkupContent(50, "<br>");

                // Partners without an account list simply get no account rows.
                if (partner.ListTransactionAccount != null)
                {
                    foreach (LegalPersonTransactionAccount account in partner.ListTransactionAccount)
                    {
                        builder.OpenElement(51, "div");
                        builder.OpenElement(52, "span");
                        builder.AddContent(53, account.IBAN);
                        builder.CloseElement();
                        builder.OpenElement(54, "span");
                        builder.AddContent(55, account.TransactionAccount);
                        builder.CloseElement();
                        builder.AddMarkupContent(56, "<br>");
                        builder.CloseElement();
                    }
                }

                builder.CloseElement();
            }
        }

        if (!string.IsNullOrEmpty(searchError))
        {
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "alert alert-danger");
            builder.AddContent(59, searchError);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Splits the input on semicolons into a list of tax numbers, e.g. "123;456" becomes ["123",
    /// "456"] and an empty input becomes a single empty string. A null Data is treated as no
    /// partners, clearing the previous list.
    /// </summary>
    private async void SearchTaxNumber()
    {
        try
        {
            var query = new GetBusinessDirectoryTaxQuery()
            {
                TaxNumbers = taxNumber.Split(";").ToList()
            };

            Result<List<BusinessDirectoryDto>> result = await Mediator.Send(query);
            partners = (result.Data ?? new List<BusinessDirectoryDto>());
            searchError = string.Empty;
        }
        catch (Exception ex)
        {
            searchError = "Search failed: " + ex.Message;
        }
        // InvokeAsync runs StateHasChanged on the component's dispatcher after the awaited query,
        // showing either the new partners or the error.
        await InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Same flow as SearchTaxNumber, but the whole account text is sent unsplit in
    /// GetBusinessDirectoryAccQuery.
    /// </summary>
    private async void SearchTransactionAccount()
    {
        try
        {
            GetBusinessDirectoryAccQuery query = new GetBusinessDirectoryAccQuery()
            {
                Account = transactionAccount
            };

            Result<List<BusinessDirectoryDto>> result = await Mediator.Send(query);
            partners = (result.Data ?? new List<BusinessDirectoryDto>());
            searchError = string.Empty;
        }
        catch (Exception ex)
        {
            searchError = "Search failed: " + ex.Message;
        }
        await InvokeAsync(StateHasChanged);
    }
}

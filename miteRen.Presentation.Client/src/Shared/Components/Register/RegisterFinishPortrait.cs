/*
 * Renders the portrait form of the register-finish dialog as a card list with three collapsible
 * cards: report period, cashier filter and print settings. The inputs read and write state this
 * class does not declare, so it comes from the RegisterFinishDialogContent base: the Data object,
 * Printer and Output, with Cashiers, Printers and Outputs as the option lists. Changes go back
 * through two-way bindings, except for the cashier's extra OnChange handler and the output
 * selection, which each call a base method. Some controls are enabled or disabled from other
 * values: the two cashier switches depend on Data.CashierId, and the printer picker depends on
 * Output. A style block placed after the cards sets the layout of the classes used here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Presentation.Client.Shared.Components.Register.Finish;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Adds only the layout. Data, options and change handling come from the base dialog content, so
/// another layout can reuse them.
/// </summary>
public class RegisterFinishPortrait : RegisterFinishDialogContent
{
    /// <summary>
    /// Rebuilds the whole tree on each render. The integer on each call is a Blazor sequence number
    /// that the diff uses to match frames between renders. Each number is unique across all nested
    /// fragments here, from 0 to 102, and a given number should stay at the same position when the
    /// markup is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The outer SCardList gets a single ChildContent fragment that holds all three cards,
        // separated by whitespace markup.
        __builder.OpenComponent<SCardList>(0);
        __builder.AddComponentParameter(1, "Class", (object)"register-finish-card-list");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // First card: the report period. Its header text comes from Loc and its body is a
            // section of stacked fields.
            __builder2.OpenComponent<SCollapsableCard>(3);
            __builder2.AddComponentParameter(4, "HeaderContent1Class", (object)"register-finish-card-title");
            __builder2.AddAttribute(5, "HeaderContent1", (RenderFragment)(__builder3 =>
            {
                __builder3.AddContent(6, Loc.GetRegisterFinishPeriod());
            }));
            __builder2.AddAttribute(7, "CollapsibleContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<SCardSection>(8);
                __builder3.AddComponentParameter(9, "Class", (object)"register-finish-card-fields");
                __builder3.AddAttribute(10, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // The picker is typed DateTime?, so clearing it stores null in Data.DateFrom
                    // instead of a default date.
                    __builder4.OpenComponent<TelerikDatePicker<DateTime?>>(11);
                    __builder4.AddComponentParameter(12, "Label", (object?)Loc.GetRegisterReportDateFrom());
                    __builder4.AddComponentParameter(13, "Width", (object?)"100%");
                    __builder4.AddComponentParameter(14, "Value", (object?)Data.DateFrom);
                    // The callback is created with this as receiver and writes the picked value
                    // straight into Data.DateFrom. Passing the current value lets the helper infer
                    // the callback's type.
                    __builder4.AddComponentParameter(15, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Data.DateFrom = __value, Data.DateFrom));
                    // ValueExpression tells the picker which model field it is bound to, which
                    // Blazor form validation uses to find that field.
                    __builder4.AddComponentParameter(16, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime?>>)(() => Data.DateFrom));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(17, "\r\n                ");
                    // The end-date picker mirrors the start picker and binds Data.DateTo. No
                    // minimum or maximum links the two pickers in this markup.
                    __builder4.OpenComponent<TelerikDatePicker<DateTime?>>(18);
                    __builder4.AddComponentParameter(19, "Label", (object?)Loc.GetRegisterReportDateTo());
                    __builder4.AddComponentParameter(20, "Width", (object?)"100%");
                    __builder4.AddComponentParameter(21, "Value", (object?)Data.DateTo);
                    __builder4.AddComponentParameter(22, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Data.DateTo = __value, Data.DateTo));
                    __builder4.AddComponentParameter(23, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime?>>)(() => Data.DateTo));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(24, "\r\n\r\n    ");
            // Second card: the cashier filter, made of a dropdown followed by two labelled switch
            // rows.
            __builder2.OpenComponent<SCollapsableCard>(25);
            __builder2.AddComponentParameter(26, "HeaderContent1Class", (object)"register-finish-card-title");
            __builder2.AddAttribute(27, "HeaderContent1", (RenderFragment)(__builder3 =>
            {
                __builder3.AddContent(28, Loc.GetRegisterReportCashier());
            }));
            __builder2.AddAttribute(29, "CollapsibleContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<SCardSection>(30);
                __builder3.AddComponentParameter(31, "Class", (object)"register-finish-card-fields");
                __builder3.AddAttribute(32, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // Options are CashierDto items. Each item's Id string becomes the value and
                    // its Name the display text, so Data.CashierId holds an Id, or is empty when
                    // nothing is chosen.
                    __builder4.OpenComponent<SDropDownList<CashierDto, string>>(33);
                    __builder4.AddComponentParameter(34, "Data", (object?)Cashiers);
                    __builder4.AddComponentParameter(35, "ValueField", (object?)"Id");
                    __builder4.AddComponentParameter(36, "TextField", (object?)"Name");
                    // The base method CashierChanged is wired to OnChange as an object-typed
                    // callback, alongside the ValueChanged binding that updates Data.CashierId.
                    __builder4.AddComponentParameter(37, "OnChange", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, CashierChanged));
                    __builder4.AddComponentParameter(38, "Label", (object?)Loc.GetRegisterReportCashier());
                    __builder4.AddComponentParameter(39, "Width", (object?)"100%");
                    __builder4.AddComponentParameter(40, "Value", (object?)Data.CashierId);
                    __builder4.AddComponentParameter(41, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Data.CashierId = __value, Data.CashierId));
                    __builder4.AddComponentParameter(42, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => Data.CashierId));
                    __builder4.AddComponentParameter(43, "DropDownListSettings", (RenderFragment)(__builder5 =>
                    {
                        __builder5.OpenComponent<DropDownListPopupSettings>(44);
                        // The popup is held at 200px so a long cashier list scrolls.
                        __builder5.AddComponentParameter(45, "Height", (object)"200px");
                        __builder5.CloseComponent();
                    }));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(46, "\r\n\r\n                ");
                    // Each switch row is a div holding a label span followed by the switch. The
                    // row class spreads them to opposite ends.
                    __builder4.OpenElement(47, "div");
                    __builder4.AddAttribute(48, "class", "register-finish-switch-row");
                    __builder4.OpenElement(49, "span");
                    __builder4.AddContent(50, Loc.GetRegisterFinishGroupCashier());
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(51, "\r\n                    ");
                    // Worked case for the two switches: with Data.CashierId null or "", the
                    // grouping switch is enabled and show-all is disabled. With a cashier id
                    // selected, the reverse holds, so exactly one of the two can be toggled at a
                    // time.
                    __builder4.OpenComponent<SSwitch<bool>>(52);
                    // Grouping by cashier only applies while no single cashier is chosen, so the
                    // switch stays disabled while Data.CashierId holds a cashier's id; a value set
                    // earlier is kept in Data and not reset here.
                    __builder4.AddComponentParameter(53, "Enabled", (object?)string.IsNullOrEmpty(Data.CashierId));
                    __builder4.AddComponentParameter(54, "ReversedLabel", (object)false);
                    __builder4.AddComponentParameter(55, "Value", (object?)Data.GroupCashiers);
                    __builder4.AddComponentParameter(56, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Data.GroupCashiers = __value, Data.GroupCashiers));
                    __builder4.AddComponentParameter(57, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => Data.GroupCashiers));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(58, "\r\n\r\n                ");
                    __builder4.OpenElement(59, "div");
                    __builder4.AddAttribute(60, "class", "register-finish-switch-row");
                    __builder4.OpenElement(61, "span");
                    __builder4.AddContent(62, Loc.GetRegisterFinishShowAllInvoices());
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(63, "\r\n                    ");
                    // The show-all-invoices switch binds Data.ShowAllInvoices in both directions,
                    // in the same way as the grouping switch above it.
                    __builder4.OpenComponent<SSwitch<bool>>(64);
                    // With no cashier selected this switch cannot be toggled, but
                    // Data.ShowAllInvoices keeps whatever it held.
                    __builder4.AddComponentParameter(65, "Enabled", (object?)!string.IsNullOrEmpty(Data.CashierId));
                    __builder4.AddComponentParameter(66, "ReversedLabel", (object)false);
                    __builder4.AddComponentParameter(67, "Value", (object?)Data.ShowAllInvoices);
                    __builder4.AddComponentParameter(68, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Data.ShowAllInvoices = __value, Data.ShowAllInvoices));
                    __builder4.AddComponentParameter(69, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => Data.ShowAllInvoices));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(70, "\r\n\r\n    ");
            // Third card: print settings, with a printer picker and an output-type picker.
            __builder2.OpenComponent<SCollapsableCard>(71);
            __builder2.AddComponentParameter(72, "HeaderContent1Class", (object)"register-finish-card-title");
            __builder2.AddAttribute(73, "HeaderContent1", (RenderFragment)(__builder3 =>
            {
                __builder3.AddContent(74, Loc.GetRegisterFinishPrint());
            }));
            __builder2.AddAttribute(75, "CollapsibleContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<SCardSection>(76);
                __builder3.AddComponentParameter(77, "Class", (object)"register-finish-card-fields");
                __builder3.AddAttribute(78, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // Printers are PosHardwareDto items. Their Id is the value and their
                    // DeviceName the text, and the Id is bound into Printer.
                    __builder4.OpenComponent<SDropDownList<PosHardwareDto, string>>(79);
                    __builder4.AddComponentParameter(80, "Data", (object?)Printers);
                    __builder4.AddComponentParameter(81, "ValueField", (object?)"Id");
                    __builder4.AddComponentParameter(82, "TextField", (object?)"DeviceName");
                    __builder4.AddComponentParameter(83, "Label", (object?)Loc.GetRegisterReportPrinter());
                    // Worked case: with Output set to PrintOutputType.PDF the printer list is
                    // disabled, and any other output enables it. Printer keeps its value either
                    // way.
                    __builder4.AddComponentParameter(84, "Enabled", (object?)(Output != PrintOutputType.PDF));
                    __builder4.AddComponentParameter(85, "Width", (object?)"100%");
                    __builder4.AddComponentParameter(86, "Value", (object?)Printer);
                    __builder4.AddComponentParameter(87, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Printer = __value, Printer));
                    __builder4.AddComponentParameter(88, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => Printer));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(89, "\r\n\r\n                ");
                    // The output picker binds its Value one way only. Output can change only
                    // through OnOutputChanged, and the printer picker's Enabled flag is recomputed
                    // from Output on the next render.
                    __builder4.OpenComponent<SDropDownList<IdTextModel, PrintOutputType>>(90);
                    __builder4.AddComponentParameter(91, "Data", (object?)Outputs);
                    __builder4.AddComponentParameter(92, "Value", (object?)Output);
                    // The lambda is cast to Action<PrintOutputType> so the factory builds a typed
                    // EventCallback for the selected enum value.
                    __builder4.AddComponentParameter(93, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<PrintOutputType>(this, (Action<PrintOutputType>)(output => OnOutputChanged(output))));
                    __builder4.AddComponentParameter(94, "ValueField", (object?)"Id");
                    __builder4.AddComponentParameter(95, "TextField", (object?)"Text");
                    __builder4.AddComponentParameter(96, "Label", (object?)Loc.GetRegisterReportOutput());
                    __builder4.AddComponentParameter(97, "Width", (object?)"100%");
                    __builder4.AddComponentParameter(98, "DropDownListSettings", (RenderFragment)(__builder5 =>
                    {
                        __builder5.OpenComponent<DropDownListPopupSettings>(99);
                        // Auto height sizes the popup to its content, which suits the short list
                        // of output types.
                        __builder5.AddComponentParameter(100, "Height", (object)"auto");
                        __builder5.CloseComponent();
                    }));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        // A whitespace-only frame separates the card list from the style block.
        __builder.AddMarkupContent(101, "\r\n\r\n");
        // The style block is emitted as raw markup on every render. Its selectors are not limited
        // to this component, so they match any element on the page with these classes while it is
        // present. It stacks each field section in a column with a 16px gap, stretches Telerik
        // date pickers and dropdowns to full width, and lays out the switch rows.
        __builder.AddMarkupContent(102, "<style>\r\n    .register-finish-card-title {\r\n        min-width: 0;\r\n        justify-content: flex-start !important;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .s-card-list .s-card .s-card-section.register-finish-card-fields {\r\n        flex-direction: column;\r\n        gap: 16px;\r\n        padding: 12px 16px 16px;\r\n    }\r\n\r\n    .register-finish-card-fields .k-datepicker,\r\n    .register-finish-card-fields .k-dropdownlist {\r\n        width: 100%;\r\n        max-width: none;\r\n    }\r\n\r\n    .register-finish-switch-row {\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: space-between;\r\n        min-height: 32px;\r\n        gap: 16px;\r\n        font-size: 16px;\r\n    }\r\n</style>");
    }
}

/*
 * Renders the content of a dialog that collects a storage choice and identifying fields for an
 * invoice. A radio group picks the storage location, and a two-column form takes the business
 * premise, electronic device, invoice number, issue time and issue date. Every input writes its
 * value straight into ViewModel, and all inputs are disabled while ViewModel.IsReadOnly is set.
 * OnInitialized fills the radio options before the first render, pairing each RefInvoiceStorage
 * value with a localized label. GetComponentData returns the edited ViewModel to whatever hosts
 * the dialog.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Model;
using miteRen.Presentation.Client.Model.Invoice;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public class InvoiceConnectDialogContent : ComponentBase, IComponentDataProvider
{
    [Inject] private ClientLocalizer Loc { get; set; }
    /// <summary>
    /// Defaults to a new model when the parent passes none. The inputs assign properties on this
    /// object, so a model supplied by the parent is edited in place.
    /// </summary>
    [Parameter]
    public InvoiceConnectViewModel ViewModel { get; set; } = new InvoiceConnectViewModel();
    private int Selection { get; set; } = 0;

    /// <summary>
    /// Holds the data for the radio group. It is filled only in OnInitialized, which runs once per
    /// component instance, so the two options are never added twice.
    /// </summary>
    private List<InvoiceConnectModel> Options = new List<InvoiceConnectModel>();

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "section");
        __builder.OpenElement(2, "span");
        __builder.AddAttribute(3, "class", "sectionTitle");
        __builder.AddContent(4, Loc.GetDialogsInvoiceConnectSaveLocation());
        __builder.CloseElement();
        __builder.AddMarkupContent(5, "\r\n    ");
        // The radio group's value type is int, so the RefInvoiceStorage choice is stored in
        // ViewModel.SaveLocation as the enum's integer value.
        __builder.OpenComponent<TelerikRadioGroup<InvoiceConnectModel, int>>(6);
        __builder.AddComponentParameter(7, "Enabled", !ViewModel.IsReadOnly);
        __builder.AddComponentParameter(8, "Data", Options);
        // ValueField and TextField name InvoiceConnectModel properties by string. Renaming Value
        // or Location there breaks this binding without any build error.
        __builder.AddComponentParameter(9, "ValueField", "Value");
        __builder.AddComponentParameter(10, "TextField", "Location");
        __builder.AddComponentParameter(11, "Value", ViewModel.SaveLocation);
        // Picking an option writes its Value into SaveLocation. For example, choosing the
        // account-book option stores (int)RefInvoiceStorage.InvoiceBook.
        __builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SaveLocation = value));
        __builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SaveLocation));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(14, "\r\n\r\n");
        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", "section");
        __builder.OpenElement(17, "span");
        __builder.AddAttribute(18, "class", "sectionTitle");
        __builder.AddContent(19, Loc.GetDialogsInvoiceConnectInvoiceData());
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\r\n    ");
        // The left column holds three text boxes and the time picker; the right column holds the
        // device id box and the date picker.
        __builder.OpenComponent<miteRen.Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayout>(21);
        __builder.AddAttribute(22, "LeftContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(23, "div");
            __builder2.AddAttribute(24, "class", "left");
            __builder2.OpenElement(25, "span");
            __builder2.AddAttribute(26, "class", "label");
            __builder2.AddContent(27, Loc.GetDialogsInvoiceConnectBusinessPremise());
            __builder2.AddMarkupContent(28, ":\r\n                ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(29, "\r\n                ");
            __builder2.OpenComponent<STextBox>(30);
            __builder2.AddComponentParameter(31, "Enabled", !ViewModel.IsReadOnly);
            __builder2.AddComponentParameter(32, "Value", ViewModel.BusinessPremiseId);
            __builder2.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.BusinessPremiseId = value));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(34, "\r\n                ");
            __builder2.OpenElement(35, "span");
            __builder2.AddAttribute(36, "class", "label");
            __builder2.AddContent(37, Loc.GetDialogsInvoiceConnectElectronicDevice());
            __builder2.AddMarkupContent(38, ":\r\n                ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(39, "\r\n                ");
            __builder2.OpenComponent<STextBox>(40);
            __builder2.AddComponentParameter(41, "Enabled", !ViewModel.IsReadOnly);
            __builder2.AddComponentParameter(42, "Value", ViewModel.ElectronicDeviceId);
            __builder2.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.ElectronicDeviceId = value));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(44, "\r\n                ");
            __builder2.OpenElement(45, "span");
            __builder2.AddAttribute(46, "class", "label");
            __builder2.AddContent(47, Loc.GetDialogsInvoiceConnectInvoiceNumber());
            __builder2.AddMarkupContent(48, ":\r\n                ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(49, "\r\n                ");
            __builder2.OpenComponent<STextBox>(50);
            __builder2.AddComponentParameter(51, "Enabled", !ViewModel.IsReadOnly);
            __builder2.AddComponentParameter(52, "Value", ViewModel.InvoiceNumber);
            __builder2.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.InvoiceNumber = value));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(54, "\r\n                ");
            __builder2.OpenElement(55, "span");
            __builder2.AddAttribute(56, "class", "label");
            __builder2.AddContent(57, Loc.GetDialogsInvoiceConnectInvoiceTime());
            __builder2.AddMarkupContent(58, ":\r\n                ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(59, "\r\n                ");
            // Time and date are bound to separate nullable properties, IssueTime and IssueDate, so
            // either one can be left empty independently of the other.
            __builder2.OpenComponent<TelerikTimePicker<DateTime?>>(60);
            __builder2.AddComponentParameter(61, "Enabled", !ViewModel.IsReadOnly);
            __builder2.AddComponentParameter(62, "Value", ViewModel.IssueTime);
            __builder2.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.IssueTime = value));
            __builder2.AddComponentParameter(64, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.IssueTime));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(65, "RightContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(66, "div");
            __builder2.AddAttribute(67, "class", "right");
            __builder2.OpenElement(68, "span");
            __builder2.AddAttribute(69, "class", "label");
            __builder2.AddContent(70, Loc.GetDialogsInvoiceConnectElectronicDeviceId());
            __builder2.AddMarkupContent(71, ":\r\n                ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(72, "\r\n                ");
            __builder2.OpenComponent<STextBox>(73);
            __builder2.AddComponentParameter(74, "Enabled", !ViewModel.IsReadOnly);
            // This box is bound to the same ViewModel.ElectronicDeviceId as the left column's
            // device box, so both show one value and a change in either one replaces it.
            __builder2.AddComponentParameter(75, "Value", ViewModel.ElectronicDeviceId);
            __builder2.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.ElectronicDeviceId = value));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(77, "\r\n                ");
            __builder2.OpenElement(78, "span");
            __builder2.AddAttribute(79, "class", "label");
            __builder2.AddContent(80, Loc.GetDialogsInvoiceConnectInvoiceDate());
            __builder2.AddMarkupContent(81, ":\r\n                ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(82, "\r\n                ");
            __builder2.OpenComponent<TelerikDatePicker<DateTime?>>(83);
            __builder2.AddComponentParameter(84, "Enabled", !ViewModel.IsReadOnly);
            __builder2.AddComponentParameter(85, "Value", ViewModel.IssueDate);
            __builder2.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.IssueDate = value));
            __builder2.AddComponentParameter(87, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.IssueDate));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(88, "\r\n\r\n\r\n");
        // These rules are page-wide, so any element using .section, .label, .left or .right picks
        // them up. .left and .right add the 10px gap between the columns. The additional-data
        // dialog emits the same .sectionTitle rule with identical values, so while both are on the
        // page, changing only one copy can be overridden by the other.
        __builder.AddMarkupContent(89, "<style>\r\n    .section {\r\n        padding: 25px;\r\n        border-style: solid;\r\n        border-width: 1px;\r\n        border-color: #E6E6E6;\r\n    }\r\n\r\n    .sectionTitle {\r\n        font-size: 16px;\r\n        font-weight: 500;\r\n        line-height: 50px;\r\n    }\r\n\r\n    .left {\r\n        padding-right: 10px;\r\n    }\r\n\r\n    .right {\r\n        padding-left: 10px;\r\n    }\r\n\r\n    .label {\r\n        display: inline-block;\r\n        padding-top: 15px;\r\n        padding-bottom: 5px;\r\n    }\r\n</style>");
    }

    protected override void OnInitialized()
    {
        // base.OnInitialized runs first. The options are built here rather than in the field
        // initializer because Loc is injected only after construction.
        base.OnInitialized();
        // The Device option reuses the electronic-device label text, while the account-book option
        // uses its own localized string.
        Options.Add(new InvoiceConnectModel { Value = (int)RefInvoiceStorage.Device, Location = Loc.GetDialogsInvoiceConnectElectronicDevice() });
        Options.Add(new InvoiceConnectModel { Value = (int)RefInvoiceStorage.InvoiceBook, Location = Loc.GetDialogsInvoiceConnectAccountBook() });
    }
    public async Task<object?> GetComponentData()
    {
        // Returns an already completed task holding the live ViewModel, so the host reads the same
        // object the inputs wrote to.
        return await Task.FromResult(ViewModel);
    }
}

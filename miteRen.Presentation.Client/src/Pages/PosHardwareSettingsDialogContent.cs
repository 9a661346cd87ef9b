/*
 * Builds the edit form for one point-of-sale device's settings and writes every change straight
 * back into the Model parameter that the parent passes in. BuildRenderTree lays out a two-column
 * Telerik grid and picks its fields by Model.DeviceType: printer devices get numeric, checkbox and
 * paper-type editors over Model.PrinterSettings, and any other device gets one text box over
 * Model.ReaderSettings. OnInitialized fills PrintTypes with localized paper-type names before the
 * first render, and the dropdown reads that list. The parent gets the edited Model back through
 * GetComponentData and a validity answer through IsValid.
 */
#pragma warning disable 1591

namespace miteRen.Presentation.Client.Pages
{
    #nullable restore

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Linq.Expressions;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    #nullable disable

    using GeneratedLocalization.miteRen.Infrastructure.Client;
    using MediatR;
    using miteRen.Common.Enumerations.Report;
    using miteRen.Common.Interfaces;
    using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
    using miteRen.Core.Application.Client.Services;
    using Telerik.Blazor.Components;

    #nullable restore
    /// <summary>
    /// Blazor component that edits a PosHardwareSettingsDto in place; it keeps no copy, so edits
    /// are visible to whoever holds the same Model instance as soon as they happen.
    /// </summary>
    public class PosHardwareSettingsDialogContent : ComponentBase, IComponentDataValidator, IComponentDataProvider
    {
        /// <inheritdoc />
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            // The integer passed to each builder call is a sequence number that Blazor's diffing
            // uses to match elements between renders, so each must stay a fixed literal and unique
            // within its builder.
            __builder.OpenComponent<global::Telerik.Blazor.Components.TelerikGridLayout>(0);
            __builder.AddComponentParameter(1, "RowSpacing", "10px");
            __builder.AddComponentParameter(2, "ColumnSpacing", "10px");
            // Declares five rows; the first four are 25px high and the fifth is set separately
            // below.
            __builder.AddAttribute(3, "GridLayoutRows", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutRow>(4);
                __builder2.AddComponentParameter(5, "Height", "25px");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(6, "\r\n        ");
                __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutRow>(7);
                __builder2.AddComponentParameter(8, "Height", "25px");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(9, "\r\n        ");
                __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutRow>(10);
                __builder2.AddComponentParameter(11, "Height", "25px");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(12, "\r\n        ");
                __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutRow>(13);
                __builder2.AddComponentParameter(14, "Height", "25px");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(15, "\r\n\r\n        ");
                __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutRow>(16);
                __builder2.AddComponentParameter(17, "Height", "50");
                __builder2.CloseComponent();
            }
            ));
            // Two 150px columns; every item below spans both of them, so the grid acts as a single
            // stacked column.
            __builder.AddAttribute(18, "GridLayoutColumns", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutColumn>(19);
                __builder2.AddComponentParameter(20, "Width", "150px");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(21, "\r\n        ");
                __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutColumn>(22);
                __builder2.AddComponentParameter(23, "Width", "150px");
                __builder2.CloseComponent();
            }
            ));
            // Items are chosen again on every render, so changing DeviceType or PrintType on the
            // Model and re-rendering switches the visible fields.
            __builder.AddAttribute(24, "GridLayoutItems", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // Printer branch: dereferences Model.PrinterSettings, so Model and its
                // PrinterSettings must be non-null whenever DeviceType is Printer.
                if (Model.DeviceType == miteRen.Device.Common.Enums.PosDeviceType.Printer) {
                    __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(25);
                    // Nullable ints are passed because Row, Column and ColumnSpan take int?
                    // parameters; each printer field sits on its own row, spanning columns 1 and
                    // 2.
                    __builder2.AddComponentParameter(26, "Row", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(27, "Column", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(28, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddAttribute(29, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // Label text comes from the injected localizer, followed by a line-break
                        // markup string before the editor.
                        __builder3.AddContent(30, Loc.GetPosHardwareLineCharCount());
                        __builder3.AddMarkupContent(31, "\r\n                ");
                        // Two-way binding: the editor receives the current value, a ValueChanged
                        // callback that assigns the new int back into
                        // Model.PrinterSettings.LineCharCount, and a ValueExpression lambda naming
                        // that same property. The callback is created with this as receiver, so
                        // the component re-renders after each change.
                        __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent.TypeInference.CreateSNumericTextBox_0(__builder3, 32, 33, Model.PrinterSettings.LineCharCount, 34, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterSettings.LineCharCount = __value, Model.PrinterSettings.LineCharCount)), 35, () => Model.PrinterSettings.LineCharCount);
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(36);
                    __builder2.AddComponentParameter(37, "Row", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddComponentParameter(38, "Column", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(39, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddAttribute(40, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(41, Loc.GetPosHardwareLineBeforeCut());
                        __builder3.AddMarkupContent(42, "\r\n                ");
                        __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent.TypeInference.CreateSNumericTextBox_1(__builder3, 43, 44, Model.PrinterSettings.LinesBeforeCut, 45, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterSettings.LinesBeforeCut = __value, Model.PrinterSettings.LinesBeforeCut)), 46, () => Model.PrinterSettings.LinesBeforeCut);
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(47);
                    __builder2.AddComponentParameter(48, "Row", (global::System.Nullable<System.Int32>)(3));
                    __builder2.AddComponentParameter(49, "Column", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(50, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddAttribute(51, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(52, Loc.GetPosHardwareSupportsLF());
                        __builder3.AddMarkupContent(53, "\r\n                ");
                        // Same binding pattern as the numeric fields, with bool values for the
                        // LF-support flag; the QR and cash-drawer checkboxes below follow it too.
                        __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent.TypeInference.CreateTelerikCheckBox_2(__builder3, 54, 55, Model.PrinterSettings.HasLFSupport, 56, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterSettings.HasLFSupport = __value, Model.PrinterSettings.HasLFSupport)), 57, () => Model.PrinterSettings.HasLFSupport);
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(58);
                    __builder2.AddComponentParameter(59, "Row", (global::System.Nullable<System.Int32>)(4));
                    __builder2.AddComponentParameter(60, "Column", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(61, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddAttribute(62, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(63, Loc.GetPosHardwareSupportsQR());
                        __builder3.AddMarkupContent(64, "\r\n                ");
                        __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent.TypeInference.CreateTelerikCheckBox_3(__builder3, 65, 66, Model.PrinterSettings.HasQRSupport, 67, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterSettings.HasQRSupport = __value, Model.PrinterSettings.HasQRSupport)), 68, () => Model.PrinterSettings.HasQRSupport);
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(69);
                    // The printer fields use rows 1, 2, 3, 4, 6, 7 and 8, so the grid's fifth row
                    // is left empty in this layout.
                    __builder2.AddComponentParameter(70, "Row", (global::System.Nullable<System.Int32>)(6));
                    __builder2.AddComponentParameter(71, "Column", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(72, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddAttribute(73, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(74, Loc.GetPosHardwareCashDrawerSupport());
                        __builder3.AddMarkupContent(75, "\r\n                ");
                        __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent.TypeInference.CreateTelerikCheckBox_4(__builder3, 76, 77, Model.PrinterSettings.CashDrawerSupport, 78, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterSettings.CashDrawerSupport = __value, Model.PrinterSettings.CashDrawerSupport)), 79, () => Model.PrinterSettings.CashDrawerSupport);
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(80);
                    __builder2.AddComponentParameter(81, "Row", (global::System.Nullable<System.Int32>)(7));
                    __builder2.AddComponentParameter(82, "Column", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(83, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddAttribute(84, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // The label here gets a trailing colon from the markup string that
                        // follows, unlike the other printer labels.
                        __builder3.AddContent(85, Loc.GetPrintDialogReport());
                        __builder3.AddMarkupContent(86, ":\r\n                ");
                        // Dropdown over PrintTypes, showing each entry's Name and using its Id as
                        // the value field. Ids come from casting PaperType values to int in
                        // LoadPrintTypes, and the selected value is written back into
                        // Model.PrinterSettings.PrintType as a PaperType through the ValueChanged
                        // callback.
                        __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent.TypeInference.CreateTelerikDropDownList_5(__builder3, 87, 88, PrintTypes, 89, "Name", 90, "Id", 91, Model.PrinterSettings.PrintType, 92, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Common.Enumerations.Report.PaperType>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterSettings.PrintType = __value, Model.PrinterSettings.PrintType)), 93, () => Model.PrinterSettings.PrintType, 94, (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // Popup height is set to auto so the short two-entry list is shown
                            // without a fixed-height scroll area.
                            __builder4.OpenComponent<global::Telerik.Blazor.Components.DropDownListPopupSettings>(95);
                            __builder4.AddComponentParameter(96, "Height", "auto");
                            __builder4.CloseComponent();
                        }
                        ));
                    }
                    ));
                    __builder2.CloseComponent();
                    // The print-area width row depends on the current paper type. For example,
                    // picking the roll-paper entry sets PrintType to ROLLPAPER, the callback
                    // re-renders the component, this test passes and the row 8 editor appears.
                    // Picking A4 hides it again, but nothing resets PrintAreaWidthInMM, so the
                    // earlier value stays in the Model.
                    if (Model.PrinterSettings.PrintType == miteRen.Common.Enumerations.Report.PaperType.ROLLPAPER) {
                        __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(97);
                        __builder2.AddComponentParameter(98, "Row", (global::System.Nullable<System.Int32>)(8));
                        __builder2.AddComponentParameter(99, "Column", (global::System.Nullable<System.Int32>)(1));
                        __builder2.AddComponentParameter(100, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                        __builder2.AddAttribute(101, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(102, Loc.GetPosHardwarePrintAreaWidthInMM());
                            __builder3.AddMarkupContent(103, "\r\n                    ");
                            // Bound as decimal, unlike the int-bound line-count fields above.
                            __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent.TypeInference.CreateSNumericTextBox_6(__builder3, 104, 105, Model.PrinterSettings.PrintAreaWidthInMM, 106, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterSettings.PrintAreaWidthInMM = __value, Model.PrinterSettings.PrintAreaWidthInMM)), 107, () => Model.PrinterSettings.PrintAreaWidthInMM);
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                }
                else {
                    // Any device type other than Printer lands here, and Model.ReaderSettings must
                    // then be non-null.
                    __builder2.OpenComponent<global::Telerik.Blazor.Components.GridLayoutItem>(108);
                    __builder2.AddComponentParameter(109, "Row", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(110, "Column", (global::System.Nullable<System.Int32>)(1));
                    __builder2.AddComponentParameter(111, "ColumnSpan", (global::System.Nullable<System.Int32>)(2));
                    __builder2.AddAttribute(112, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(113, Loc.GetPosHardwareTestSettings());
                        __builder3.AddMarkupContent(114, "\r\n                ");
                        __builder3.OpenComponent<global::Telerik.Blazor.Components.TelerikTextBox>(115);
                        // Uses the same Value, ValueChanged and ValueExpression triple as the
                        // printer editors, but with explicit TypeCheck calls that pin each
                        // parameter to string.
                        __builder3.AddComponentParameter(116, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Model.ReaderSettings.testSetting));
                        // Assigns the edited text back into Model.ReaderSettings.testSetting and
                        // triggers a re-render of this component.
                        __builder3.AddComponentParameter(117, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.ReaderSettings.testSetting = __value, Model.ReaderSettings.testSetting))));
                        __builder3.AddComponentParameter(118, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<System.String>>>(() => Model.ReaderSettings.testSetting));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
            }
            ));
            // Closes the TelerikGridLayout opened at the top; Open and Close calls must stay
            // balanced or the render tree is malformed.
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Supplied by the parent and edited in place; rendering reads Model.DeviceType right away,
        /// so a null Model fails on the first render.
        /// </summary>
        [Parameter]
        public PosHardwareSettingsDto Model { get; set; }

        /// <summary>
        /// Runs once per component instance, after injected services such as Loc are set and before
        /// the first render, so PrintTypes is filled before the dropdown reads it.
        /// </summary>
        protected override void OnInitialized()
        {
            LoadPrintTypes();
        }
        /// <summary>
        /// Starts empty and only grows through LoadPrintTypes; calling that method again would add
        /// duplicate entries.
        /// </summary>
        public List<PrintType> PrintTypes { get; set; } = new List<PrintType>();

        /// <summary>
        /// Dropdown item shape: Id holds a PaperType value cast to int, and Name holds its
        /// localized display text.
        /// </summary>
        public class PrintType
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
        }
        private void LoadPrintTypes()
        {
            // A4 is added first, so it appears first in the dropdown list.
            PrintTypes.Add(new PrintType()
            {
                Id = (int)PaperType.A4,
                Name = Loc.GetPaperTypeA4()
            });
            // The roll-paper entry is the one whose selection turns on the print-area width field
            // in the form.
            PrintTypes.Add(new PrintType()
            {
                Id = (int)PaperType.ROLLPAPER,
                Name = Loc.GetPaperTypeRollPaper()
            });
        }

        /// <summary>
        /// Hands back the same Model instance the parent supplied, with all bound edits already
        /// applied; Task.FromResult gives an already-finished task, so the await does not suspend.
        /// </summary>
        public async Task<object?> GetComponentData()
        {
            return await Task.FromResult(Model);
        }

        /// <summary>
        /// Returns true for any field values and does no checks of its own.
        /// </summary>
        public Task<bool> IsValid()
        {
            return Task.FromResult(true);
        }

        #region Dependencies

        /// <summary>
        /// Injected members are resolved by Blazor's dependency injection before OnInitialized
        /// runs.
        /// </summary>
        [Inject]
        IMediator Mediator { get; set; }

        [Inject]
        IPosPrintService PrintService { get; set; }

        [Inject]
        miteRen.Presentation.Client.Services.IPlatformInfo Platform { get; set; }

        /// <summary>
        /// Supplies every label and dropdown name in this form, both while rendering and inside
        /// LoadPrintTypes.
        /// </summary>
        [Inject]
        ClientLocalizer Loc { get; set; }
        #endregion

    }
}
#pragma warning restore 1591

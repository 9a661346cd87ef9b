/*
 * Renders the device parameter settings screen as a vertical list of cards, each holding one
 * control bound two-way to a property inherited from ParameterSettingsBase. Each control reads its
 * current value from that property, and a change is written back through an EventCallback that
 * assigns the property, so the base class holds all the state this screen edits. The small
 * adjustment, logging, archive and button schema cards always render. The input mode card is
 * skipped on the browser platform, and the customer display monitor card appears only on Windows.
 * A style block after the list lays out the cards and highlights the checked radio option.
 */
using System;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;
using Platform = miteRen.Common.Enumerations.Platform;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Model.Card;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    /// <summary>
    /// Settings parameters portrait component - contains parameters configuration
    /// </summary>
    public class SettingsParametersPortrait : ParameterSettingsBase
    {
        /// <summary>
        /// Builds the tree in a fixed card order. The integer passed to each builder call is a
        /// sequence number that marks that call's position for render diffing, so the numbers are
        /// constants and do not come from run-time counting.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardList>(0);
            // All cards sit inside the list's ChildContent fragment, so builder2 writes the list
            // body and each deeper fragment gets its own builder.
            builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder2) => {
                builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SMultiContentCard>(2);
                // HeaderContentClass ties the header to the parameters-card-title rule in the
                // style block below, and every card on this screen uses it.
                builder2.AddComponentParameter(3, "HeaderContentClass", "parameters-card-title");
                builder2.AddAttribute(4, "HeaderContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                    builder3.AddContent(5, Loc.GetSettingsDeviceSmallAdjustmentMode());
                }));
                builder2.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                    builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardSection>(7);
                    // parameters-card-control centers the single control in its section, per the
                    // matching style rule below.
                    builder3.AddComponentParameter(8, "Class", "parameters-card-control");
                    builder3.AddAttribute(9, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                        // Drop-down for the invoice small adjustment mode. Its items come from
                        // SmallAdjustmentModes with "Key" and "Value" as the two field names, and
                        // it fills the card width. The selected value is SmallAdjustmentMode, and
                        // a change assigns the picked InvoiceSmallAdjustmentMode back to it. The
                        // last fragment sets the popup height to auto.
                        __Blazor.miteRen.Presentation.Client.Shared.Components.Register.SettingsParametersPortrait.TypeInference.CreateSDropDownList_0(builder4, 10, 11, SmallAdjustmentModes, 12, "Key", 13, "Value", 14, "100%", 15, SmallAdjustmentMode, 16, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::miteRen.Common.Enumerations.InvoiceSmallAdjustmentMode>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SmallAdjustmentMode = __value, SmallAdjustmentMode)), 17, () => SmallAdjustmentMode, 18, (global::Microsoft.AspNetCore.Components.RenderFragment)((builder5) => {
                            builder5.OpenComponent<global::Telerik.Blazor.Components.DropDownListPopupSettings>(19);
                            builder5.AddComponentParameter(20, "Height", "auto");
                            builder5.CloseComponent();
                        }));
                    }));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                // Whitespace markup between cards; it keeps the spacing of the rendered markup and
                // carries no data.
                builder2.AddMarkupContent(21, "\r\n\r\n    ");
                // Radio group for the log level: the layout gets the current LoggingLevel, and its
                // ValueChanged assigns the chosen LogType back. The radio buttons inside only
                // carry their own values.
                builder2.OpenComponent<miteRen.Common.UI.Shared.Components.RadioButton.SRadioButtonLayout<miteRen.Common.Enumerations.LogType>>(22);
                builder2.AddComponentParameter(23, "Value", LoggingLevel);
                builder2.AddComponentParameter(24, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::miteRen.Common.Enumerations.LogType>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => LoggingLevel = __value, LoggingLevel)));
                builder2.AddAttribute(25, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                    builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SMultiContentCard>(26);
                    builder3.AddComponentParameter(27, "HeaderContentClass", "parameters-card-title");
                    builder3.AddAttribute(28, "HeaderContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                        builder4.AddContent(29, Loc.GetSettingsDeviceLogging());
                    }));
                    builder3.AddAttribute(30, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                        
            // Adds one bordered section per entry of LoggingLevels. The foreach variable is fresh
            // in each iteration, so every fragment closure below renders its own entry's Id and
            // Text, not the last entry's. If LoggingLevels is empty, the card shows only its
            // header. Sequence numbers 31 to 39 repeat for every entry, and with no key the
            // entries are matched by position between renders.
            foreach (var loggingLevel in LoggingLevels)
            {

                        builder4.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardSection>(31);
                        // SectionBorder gives each option a border; the last-child rule in the
                        // style block removes it from the final option, so only the gaps between
                        // options show one.
                        builder4.AddComponentParameter(32, "SectionBorder", true);
                        builder4.AddComponentParameter(33, "Class", "parameters-card-radio-option");
                        builder4.AddAttribute(34, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder5) => {
                            builder5.OpenComponent<miteRen.Common.UI.Shared.Components.RadioButton.SRadioButton<miteRen.Common.Enumerations.LogType>>(35);
                            // Id is the LogType this option stands for, and Text is its visible
                            // label.
                            builder5.AddComponentParameter(36, "Value", loggingLevel.Id);
                            builder5.AddAttribute(37, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder6) => {
                                builder6.OpenElement(38, "span");
                                builder6.AddContent(39, loggingLevel.Text);
                                builder6.CloseElement();
                            }));
                            builder5.CloseComponent();
                        }));
                        builder4.CloseComponent();
            }

                    }));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                builder2.AddMarkupContent(40, "\r\n\r\n    ");
                builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SMultiContentCard>(41);
                builder2.AddComponentParameter(42, "HeaderContentClass", "parameters-card-title");
                builder2.AddAttribute(43, "HeaderContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                    builder3.AddContent(44, Loc.GetSettingsDeviceArchiveInDays());
                }));
                builder2.AddAttribute(45, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                    builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardSection>(46);
                    builder3.AddComponentParameter(47, "Class", "parameters-card-control");
                    builder3.AddAttribute(48, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                        // Whole-number box for the log archive period in days, given a range of 0
                        // to int.MaxValue (2147483647).
                        builder4.OpenComponent<miteRen.Common.UI.Shared.Components.Controls.SNumericTextBox<int>>(49);
                        builder4.AddComponentParameter(50, "Min", 0);
                        builder4.AddComponentParameter(51, "Max", 2147483647);
                        builder4.AddComponentParameter(52, "Width", "100%");
                        builder4.AddComponentParameter(53, "Value", LogArchiveInDays);
                        builder4.AddComponentParameter(54, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => LogArchiveInDays = __value, LogArchiveInDays)));
                        // ValueExpression names LogArchiveInDays as the bound field, alongside
                        // Value and ValueChanged.
                        builder4.AddComponentParameter(55, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<int>>)(() => LogArchiveInDays));
                        builder4.CloseComponent();
                    }));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                // The input mode choice is left out on the browser platform. On any other Platform
                // value it uses the same radio-card pattern as logging, bound to InputMode.
                if (PlatformHelper.Platform != Platform.Browser)
                {
                    builder2.OpenComponent<miteRen.Common.UI.Shared.Components.RadioButton.SRadioButtonLayout<miteRen.Common.Enumerations.PosInputMode>>(56);
                    builder2.AddComponentParameter(57, "Value", InputMode);
                    builder2.AddComponentParameter(58, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::miteRen.Common.Enumerations.PosInputMode>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => InputMode = __value, InputMode)));
                    builder2.AddAttribute(59, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                        builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SMultiContentCard>(60);
                        builder3.AddComponentParameter(61, "HeaderContentClass", "parameters-card-title");
                        builder3.AddAttribute(62, "HeaderContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                            builder4.AddContent(63, Loc.GetSettingsInputType());
                        }));
                        builder3.AddAttribute(64, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                            
                // Same per-entry pattern as the logging options: one section per InputModes entry,
                // with its PosInputMode Id as the radio value.
                foreach (var inputMode in InputModes)
                {

                            builder4.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardSection>(65);
                            builder4.AddComponentParameter(66, "SectionBorder", true);
                            builder4.AddComponentParameter(67, "Class", "parameters-card-radio-option");
                            builder4.AddAttribute(68, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder5) => {
                                builder5.OpenComponent<miteRen.Common.UI.Shared.Components.RadioButton.SRadioButton<miteRen.Common.Enumerations.PosInputMode>>(69);
                                builder5.AddComponentParameter(70, "Value", inputMode.Id);
                                builder5.AddAttribute(71, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder6) => {
                                    builder6.OpenElement(72, "span");
                                    builder6.AddContent(73, inputMode.Text);
                                    builder6.CloseElement();
                                }));
                                builder5.CloseComponent();
                            }));
                            builder4.CloseComponent();
                }

                        }));
                        builder3.CloseComponent();
                    }));
                    builder2.CloseComponent();
                }
                builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SMultiContentCard>(74);
                builder2.AddComponentParameter(75, "HeaderContentClass", "parameters-card-title");
                builder2.AddAttribute(76, "HeaderContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                    builder3.AddContent(77, Loc.GetSettingsButtonSchema());
                }));
                builder2.AddAttribute(78, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                    builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardSection>(79);
                    builder3.AddComponentParameter(80, "Class", "parameters-card-control");
                    builder3.AddAttribute(81, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                        // Button schema drop-down with items from ButtonSchemas, "Name" and "Id"
                        // as field names, and a string value. The current value is ButtonSchema,
                        // and a change writes back to it.
                        __Blazor.miteRen.Presentation.Client.Shared.Components.Register.SettingsParametersPortrait.TypeInference.CreateSDropDownList_1(builder4, 82, 83, ButtonSchemas, 84, "Name", 85, "Id", 86, "100%", 87, ButtonSchema, 88, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ButtonSchema = __value, ButtonSchema)), 89, () => ButtonSchema);
                    }));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                // OperatingSystem.IsWindows() is checked on each render, so this card appears only
                // when the process runs on Windows. In the browser runtime it returns false and
                // the card is skipped.
                if (OperatingSystem.IsWindows())
                {
                    builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SMultiContentCard>(90);
                    builder2.AddComponentParameter(91, "HeaderContentClass", "parameters-card-title");
                    builder2.AddAttribute(92, "HeaderContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                        builder3.AddContent(93, Loc.GetCustomerDisplayMonitorSetting());
                    }));
                    builder2.AddAttribute(94, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder3) => {
                        builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardSection>(95);
                        builder3.AddComponentParameter(96, "Class", "parameters-card-control");
                        builder3.AddAttribute(97, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder4) => {
                            // The monitor drop-down uses the Telerik list directly, with items
                            // from CustomerDisplayMonitors, "Name" and "Id" fields, a localized
                            // secondary-monitor prompt and the string CustomerDisplayMonitorId as
                            // the bound value.
                            __Blazor.miteRen.Presentation.Client.Shared.Components.Register.SettingsParametersPortrait.TypeInference.CreateTelerikDropDownList_2(builder4, 98, 99, CustomerDisplayMonitors, 100, "Name", 101, "Id", 102, Loc.GetCustomerDisplaySelectSecondaryMonitor(), 103, "100%", 104, CustomerDisplayMonitorId, 105, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => CustomerDisplayMonitorId = __value, CustomerDisplayMonitorId)), 106, () => CustomerDisplayMonitorId);
                        }));
                        builder3.CloseComponent();
                    }));
                    builder2.CloseComponent();
                }
                }));
            builder.CloseComponent();
            builder.AddMarkupContent(107, "\r\n\r\n");
            // Styles emitted after the list on every render. Titles are 18px, control sections
            // center their content, and radio sections are at least 48px tall with the whole row
            // clickable. The section holding a checked radio item gets a light blue background
            // through :has, and the last radio section has no bottom border.
            builder.AddMarkupContent(108, "<style>\r\n    .parameters-card-title {\r\n        font-size: 18px;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .s-card-list .s-card .s-card-section.parameters-card-control {\r\n        align-items: center;\r\n    }\r\n\r\n    .s-card-list .s-card .s-card-section.parameters-card-radio-option {\r\n        min-height: 48px;\r\n        align-items: center;\r\n        padding: 0;\r\n        font-size: 16px;\r\n    }\r\n\r\n    .parameters-card-radio-option:has(.radio-item-checked) {\r\n        background-color: #EFF9FF;\r\n    }\r\n\r\n    .parameters-card-radio-option .radio-item {\r\n        display: flex;\r\n        width: 100%;\r\n        min-height: 48px;\r\n        align-items: center;\r\n        gap: 12px;\r\n        padding: 12px;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .s-card-list .s-card .parameters-card-radio-option:last-child {\r\n        border-bottom: 0;\r\n    }\r\n</style>");
        }
    }
}

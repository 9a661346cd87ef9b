/*
 * Builds the settings form for one POS printer as a Telerik grid layout whose controls write
 * straight into Model, Settings and isDefault on BasePosPrinterDialogContent. On a mobile device
 * with ShowMore off it shows only the printer dropdown. Otherwise it lays out nine rows, either in
 * one 300px column or, for roll paper, in columns 1 and 3 with a 40px gap between them. Which
 * cells appear depends on PrintType, PrinterDriverId, CashDrawerSupport and the mobile flag, and
 * most of these are bound to controls in the same form, so changing one re-renders it with a
 * different set of cells. The TypeInference helpers open each generic dropdown, numeric box and
 * switch so that their type arguments follow from the values passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common;
using miteRen.Device.Common.Enums;
using __Blazor.miteRen.Presentation.Client.Shared.Components.Print.PosPrinterDialogContent;
using TelerikGridLayout = Telerik.Blazor.Components.TelerikGridLayout;
using GridLayoutColumn = Telerik.Blazor.Components.GridLayoutColumn;
using GridLayoutRow = Telerik.Blazor.Components.GridLayoutRow;
using GridLayoutItem = Telerik.Blazor.Components.GridLayoutItem;

namespace miteRen.Presentation.Client.Shared.Components.Print
{
    /// <summary>
    /// Declares no fields of its own. Every bound value and every list shown lives on the base
    /// type, so this class only decides what is rendered and where.
    /// </summary>
    public class PosPrinterDialogContent : BasePosPrinterDialogContent
    {
        /// <summary>
        /// Each integer passed to the builder is a fixed sequence number that Blazor uses to match
        /// frames between renders. They stay literal and distinct, including inside conditional
        /// blocks, so that a cell which appears or disappears is diffed as itself rather than as
        /// its neighbour. The method ends by emitting the shared style block after whichever grid
        /// was chosen.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The short layout is used only when both conditions hold. On a mobile device with
            // ShowMore set, the full grid is rendered, but the desktop-only cells inside it stay
            // hidden because of their own IsMobile checks.
            if (MobileHelper.IsMobile && !ShowMore)
            {
                // The mobile grid has one 300px column, one auto-height row and a single item at
                // row 1, column 1.
                __builder.OpenComponent<TelerikGridLayout>(0);
                __builder.AddAttribute(1, "GridLayoutColumns", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<GridLayoutColumn>(2);
                    __builder2.AddComponentParameter(3, "Width", "300px");
                    __builder2.CloseComponent();
                }));
                __builder.AddAttribute(4, "GridLayoutRows", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<GridLayoutRow>(5);
                    __builder2.AddComponentParameter(6, "Height", "auto");
                    __builder2.CloseComponent();
                }));
                __builder.AddAttribute(7, "GridLayoutItems", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<GridLayoutItem>(8);
                    // TypeCheck pins the literal to int?, the type of the Row and Column
                    // parameters. The value itself passes through unchanged.
                    __builder2.AddComponentParameter(9, "Row", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddComponentParameter(10, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddAttribute(11, "ChildContent", (RenderFragment)(__builder3 => {
                        // This is the same printer dropdown as the one at row 3 of the full
                        // layout, with the same data, default text, change handler and binding to
                        // Model.InterfaceValue. Edits to one usually need to be made to the other.
                        // The untyped OnChange callback runs PrinterNameChanged, and the typed
                        // ValueChanged writes the selected Id string into Model.InterfaceValue.
                        TypeInference.CreateSLabelDropdownList_0<PosDeviceInterfaceValueDto, string>(__builder3, 12, 13, Loc.GetPosHardwarePrinter(), 14, InterfaceValues, 15, "Id", 16, "Name", 17,
                            EventCallback.Factory.Create<object>(this, new Action(PrinterNameChanged)), 18, InterfaceValueText, 19, Model.InterfaceValue, 20,
                            EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.InterfaceValue = __value, Model.InterfaceValue)));
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else
            {
                // In the full layout, column 1 is always declared. Columns 2 and 3 exist only for
                // roll paper, and no item is ever placed in column 2, so it acts as a 40px spacer.
                __builder.OpenComponent<TelerikGridLayout>(21);
                __builder.AddAttribute(22, "GridLayoutColumns", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<GridLayoutColumn>(23);
                    __builder2.AddComponentParameter(24, "Width", "300px");
                    __builder2.CloseComponent();
                    // Every item placed in column 3 further down is also guarded by
                    // PaperType.ROLLPAPER. Without that guard it would point at a column this grid
                    // does not declare.
                    if (Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        // This is the narrow gap column. Column 3, declared next, is another 300px
                        // column that holds the roll-paper-only fields.
                        __builder2.OpenComponent<GridLayoutColumn>(25);
                        __builder2.AddComponentParameter(26, "Width", "40px");
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(27, "\r\n                ");
                        __builder2.OpenComponent<GridLayoutColumn>(28);
                        __builder2.AddComponentParameter(29, "Width", "300px");
                        __builder2.CloseComponent();
                    }
                }));
                // Nine auto-height rows are declared because items use Row 1 through 9. A row
                // stays declared even when every cell in it is skipped.
                __builder.AddAttribute(30, "GridLayoutRows", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<GridLayoutRow>(31);
                    __builder2.AddComponentParameter(32, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(33, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(34);
                    __builder2.AddComponentParameter(35, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(36, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(37);
                    __builder2.AddComponentParameter(38, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(39, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(40);
                    __builder2.AddComponentParameter(41, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(42, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(43);
                    __builder2.AddComponentParameter(44, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(45, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(46);
                    __builder2.AddComponentParameter(47, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(48, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(49);
                    __builder2.AddComponentParameter(50, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(51, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(52);
                    __builder2.AddComponentParameter(53, "Height", "auto");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(54, "\r\n            ");
                    __builder2.OpenComponent<GridLayoutRow>(55);
                    __builder2.AddComponentParameter(56, "Height", "auto");
                    __builder2.CloseComponent();
                }));
                // Each item states its own Row and Column, so the conditional items can be left
                // out without shifting the ones that remain. For example, with roll paper off,
                // every cell lands in column 1, and rows 5, 7 and 8 may be empty.
                __builder.AddAttribute(57, "GridLayoutItems", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<GridLayoutItem>(58);
                    __builder2.AddComponentParameter(59, "Row", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddComponentParameter(60, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddAttribute(61, "ChildContent", (RenderFragment)(__builder3 => {
                        // The device name box has no change handler beyond the binding, which
                        // writes the typed text into Model.DeviceName.
                        __builder3.OpenComponent<SLabelTextBox>(62);
                        __builder3.AddComponentParameter(63, "Label", RuntimeHelpers.TypeCheck<string>(Loc.GetPosHardwareName()));
                        __builder3.AddComponentParameter(64, "Value", RuntimeHelpers.TypeCheck<string>(Model.DeviceName));
                        __builder3.AddComponentParameter(65, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<string>>(
                            EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.DeviceName = __value, Model.DeviceName))));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();

                    // This cell, like all the other column-3 cells, is rendered only for roll
                    // paper.
                    if (Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(66);
                        __builder2.AddComponentParameter(67, "Row", RuntimeHelpers.TypeCheck<int?>(1));
                        __builder2.AddComponentParameter(68, "Column", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddAttribute(69, "ChildContent", (RenderFragment)(__builder3 => {
                            // The line character count accepts from 0 to Int32.MaxValue and writes
                            // into Settings.LineCharCount.
                            TypeInference.CreateSLabelNumericTextBox_1<int>(__builder3, 70, 71, Loc.GetPosHardwareLineCharCount(), 72, 0, 73, Int32.MaxValue, 74, Settings.LineCharCount, 75,
                                EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.LineCharCount = __value, Settings.LineCharCount)));
                        }));
                        __builder2.CloseComponent();
                    }

                    __builder2.OpenComponent<GridLayoutItem>(76);
                    __builder2.AddComponentParameter(77, "Row", RuntimeHelpers.TypeCheck<int?>(2));
                    __builder2.AddComponentParameter(78, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddAttribute(79, "ChildContent", (RenderFragment)(__builder3 => {
                        // The communication-type dropdown binds Model.DeviceInterface, and
                        // EnableCommunicationType decides whether it can be edited. Its OnChange
                        // wraps the async InterfaceValueChanged in a Func<Task>, so the
                        // EventCallback awaits that task.
                        TypeInference.CreateSLabelDropdownList_2<PosDeviceInterfaceDto, PosDeviceInterface>(__builder3, 80, 81, Loc.GetPosHardwareComType(), 82, DeviceInterfaces, 83,
                            EventCallback.Factory.Create<object>(this, new Func<Task>(InterfaceValueChanged)), 84, "Id", 85, "Name", 86, EnableCommunicationType, 87, Model.DeviceInterface, 88,
                            EventCallback.Factory.Create<PosDeviceInterface>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.DeviceInterface = __value, Model.DeviceInterface)));
                    }));
                    __builder2.CloseComponent();

                    // Rows 2 to 4 of column 3 follow one pattern. With the ESCPOS driver they hold
                    // the LF, QR and diacritics switches. With any other driver they hold the
                    // print area width, top margin and bottom margin.
                    if (Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(89);
                        __builder2.AddComponentParameter(90, "Row", RuntimeHelpers.TypeCheck<int?>(2));
                        __builder2.AddComponentParameter(91, "Column", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddAttribute(92, "ChildContent", (RenderFragment)(__builder3 => {
                            // The driver is read on every render, so choosing a different protocol
                            // in row 4 swaps this cell's content on the next render.
                            if (this.Model.PrinterDriverId == PrinterDriver.ESCPOS)
                            {
                                __builder3.OpenElement(93, "div");
                                __builder3.AddAttribute(94, "class", "switch-layout");
                                __builder3.AddContent(95, Loc.GetPosHardwareSupportsLF());
                                __builder3.AddMarkupContent(96, "\r\n                            ");
                                // The switch gets the current Settings.HasLFSupport, a callback
                                // that writes the new value back, and a lambda naming the same
                                // member.
                                TypeInference.CreateSSmallSwitch_3<bool>(__builder3, 97, 98, Settings.HasLFSupport, 99,
                                    EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.HasLFSupport = __value, Settings.HasLFSupport)), 100,
                                    () => Settings.HasLFSupport);
                                __builder3.CloseElement();
                            }
                            else
                            {
                                // The limits are decimals to match the decimal field. new
                                // decimal(Int32.MaxValue) gives 2147483647m as the upper bound,
                                // and decimal.Zero is the lower bound.
                                TypeInference.CreateSLabelNumericTextBox_4<decimal>(__builder3, 101, 102, decimal.Zero, 103, new decimal(Int32.MaxValue), 104, Loc.GetPosHardwarePrintAreaWidthInMM(), 105, Settings.PrintAreaWidthInMM, 106,
                                    EventCallback.Factory.Create<decimal>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.PrintAreaWidthInMM = __value, Settings.PrintAreaWidthInMM)));
                            }
                        }));
                        __builder2.CloseComponent();
                    }

                    __builder2.OpenComponent<GridLayoutItem>(107);
                    __builder2.AddComponentParameter(108, "Row", RuntimeHelpers.TypeCheck<int?>(3));
                    __builder2.AddComponentParameter(109, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddAttribute(110, "ChildContent", (RenderFragment)(__builder3 => {
                        // This is the full-layout copy of the printer dropdown. It binds
                        // Model.InterfaceValue, shows InterfaceValueText as the default text and
                        // calls PrinterNameChanged on change.
                        TypeInference.CreateSLabelDropdownList_5<PosDeviceInterfaceValueDto, string>(__builder3, 111, 112, Loc.GetPosHardwarePrinter(), 113, InterfaceValues, 114, "Id", 115, "Name", 116,
                            EventCallback.Factory.Create<object>(this, new Action(PrinterNameChanged)), 117, InterfaceValueText, 118, Model.InterfaceValue, 119,
                            EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.InterfaceValue = __value, Model.InterfaceValue)));
                    }));
                    __builder2.CloseComponent();

                    if (Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(120);
                        __builder2.AddComponentParameter(121, "Row", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddComponentParameter(122, "Column", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddAttribute(123, "ChildContent", (RenderFragment)(__builder3 => {
                            if (this.Model.PrinterDriverId == PrinterDriver.ESCPOS)
                            {
                                __builder3.OpenElement(124, "div");
                                __builder3.AddAttribute(125, "class", "switch-layout");
                                __builder3.AddContent(126, Loc.GetPosHardwareSupportsQR());
                                __builder3.AddMarkupContent(127, "\r\n                            ");
                                // This is the QR switch, shown for ESCPOS. It binds
                                // Settings.HasQRSupport with the same value, callback and
                                // expression triple as the other switches.
                                TypeInference.CreateSSmallSwitch_6<bool>(__builder3, 128, 129, Settings.HasQRSupport, 130,
                                    EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.HasQRSupport = __value, Settings.HasQRSupport)), 131,
                                    () => Settings.HasQRSupport);
                                __builder3.CloseElement();
                            }
                            else
                            {
                                // For drivers other than ESCPOS, this cell holds the top margin in
                                // whole millimetres, from 0 to Int32.MaxValue.
                                TypeInference.CreateSLabelNumericTextBox_7<int>(__builder3, 132, 133, 0, 134, Int32.MaxValue, 135, "Margin Top (mm)", 136, Settings.MarginTopInMM, 137,
                                    EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.MarginTopInMM = __value, Settings.MarginTopInMM)));
                            }
                        }));
                        __builder2.CloseComponent();
                    }

                    __builder2.OpenComponent<GridLayoutItem>(138);
                    __builder2.AddComponentParameter(139, "Row", RuntimeHelpers.TypeCheck<int?>(4));
                    __builder2.AddComponentParameter(140, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddAttribute(141, "ChildContent", (RenderFragment)(__builder3 => {
                        // The protocol dropdown has no OnChange. Writing Model.PrinterDriverId
                        // through ValueChanged re-renders the component, and that alone flips
                        // every ESCPOS branch in this method.
                        TypeInference.CreateSLabelDropdownList_8<PosDeviceDriverDto, PrinterDriver>(__builder3, 142, 143, Loc.GetPosHardwareProtocol(), 144, PrinterDrivers, 145, "Id", 146, "Name", 147, Model.PrinterDriverId, 148,
                            EventCallback.Factory.Create<PrinterDriver>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.PrinterDriverId = __value, Model.PrinterDriverId)));
                    }));
                    __builder2.CloseComponent();

                    if (Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(149);
                        __builder2.AddComponentParameter(150, "Row", RuntimeHelpers.TypeCheck<int?>(4));
                        __builder2.AddComponentParameter(151, "Column", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddAttribute(152, "ChildContent", (RenderFragment)(__builder3 => {
                            if (this.Model.PrinterDriverId == PrinterDriver.ESCPOS)
                            {
                                __builder3.OpenElement(153, "div");
                                __builder3.AddAttribute(154, "class", "switch-layout");
                                __builder3.AddContent(155, Loc.GetPosHardwareEnableDiacritics());
                                __builder3.AddMarkupContent(156, "\r\n                            ");
                                // This is the diacritics switch, shown only for ESCPOS on roll
                                // paper, and it binds Settings.DiacriticSupport.
                                TypeInference.CreateSSmallSwitch_9<bool>(__builder3, 157, 158, Settings.DiacriticSupport, 159,
                                    EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.DiacriticSupport = __value, Settings.DiacriticSupport)), 160,
                                    () => Settings.DiacriticSupport);
                                __builder3.CloseElement();
                            }
                            else
                            {
                                // For drivers other than ESCPOS on roll paper, this cell holds the
                                // bottom margin in millimetres, from 0 to Int32.MaxValue.
                                TypeInference.CreateSLabelNumericTextBox_10<int>(__builder3, 161, 162, 0, 163, Int32.MaxValue, 164, "Margin Bottom (mm)", 165, Settings.MarginBottomInMM, 166,
                                    EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.MarginBottomInMM = __value, Settings.MarginBottomInMM)));
                            }
                        }));
                        __builder2.CloseComponent();
                    }

                    // Row 5 has three outcomes. With ESCPOS, column 1 holds the instruction-set
                    // stack. With another driver on roll paper, it holds the left and right
                    // margins. With another driver on other paper, row 5 is empty. For example,
                    // ESCPOS on roll paper gives the instruction set in column 1 and lines before
                    // cut in column 3.
                    if (this.Model.PrinterDriverId == PrinterDriver.ESCPOS)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(167);
                        __builder2.AddComponentParameter(168, "Row", RuntimeHelpers.TypeCheck<int?>(5));
                        __builder2.AddComponentParameter(169, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                        __builder2.AddAttribute(170, "ChildContent", (RenderFragment)(__builder3 => {
                            __builder3.OpenElement(171, "div");
                            __builder3.AddAttribute(172, "class", "form-column");
                            // This call passes Data before Label, because the _11 helper takes
                            // them in that order. Its binding writes the chosen Id into
                            // Model.TypeId.
                            TypeInference.CreateSLabelDropdownList_11<PosHardwarePrinterTypeDto, string>(__builder3, 173, 174, PrinterTypes, 175, Loc.GetPosHardwareInstructuonSet(), 176, "Id", 177, "Name", 178, Model.TypeId, 179,
                                EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.TypeId = __value, Model.TypeId)));
                            // This drawer dropdown and the one at row 6, column 3 both bind
                            // Settings.PrinterTypeIdDrawer. Their PrintType conditions are
                            // opposite, so at most one of them is shown. This one also needs
                            // CashDrawerSupport and a desktop device, while the roll-paper one
                            // needs neither.
                            if (Settings.CashDrawerSupport && Settings.PrintType != PaperType.ROLLPAPER
                                && !MobileHelper.IsMobile)
                            {
                                TypeInference.CreateSLabelDropdownList_12<PosHardwarePrinterTypeDto, string>(__builder3, 180, 181, Loc.GetPosHardwareESCStandardDrawer(), 182, PrinterTypes, 183, "Id", 184, "Name", 185, Settings.PrinterTypeIdDrawer, 186,
                                    EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.PrinterTypeIdDrawer = __value, Settings.PrinterTypeIdDrawer)));
                            }
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }
                    else if (Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        // Margin left and margin right share row 5, in columns 1 and 3. Both are
                        // int millimetres from 0 to Int32.MaxValue.
                        __builder2.OpenComponent<GridLayoutItem>(187);
                        __builder2.AddComponentParameter(188, "Row", RuntimeHelpers.TypeCheck<int?>(5));
                        __builder2.AddComponentParameter(189, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                        __builder2.AddAttribute(190, "ChildContent", (RenderFragment)(__builder3 => {
                            TypeInference.CreateSLabelNumericTextBox_13<int>(__builder3, 191, 192, 0, 193, Int32.MaxValue, 194, "Margin Left (mm)", 195, Settings.MarginLeftInMM, 196,
                                EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.MarginLeftInMM = __value, Settings.MarginLeftInMM)));
                        }));
                        __builder2.CloseComponent();
                        __builder2.OpenComponent<GridLayoutItem>(197);
                        __builder2.AddComponentParameter(198, "Row", RuntimeHelpers.TypeCheck<int?>(5));
                        __builder2.AddComponentParameter(199, "Column", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddAttribute(200, "ChildContent", (RenderFragment)(__builder3 => {
                            TypeInference.CreateSLabelNumericTextBox_14<int>(__builder3, 201, 202, 0, 203, Int32.MaxValue, 204, "Margin Right (mm)", 205, Settings.MarginRightInMM, 206,
                                EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.MarginRightInMM = __value, Settings.MarginRightInMM)));
                        }));
                        __builder2.CloseComponent();
                    }

                    // Lines before cut is capped at 255, unlike the other counts, which go up to
                    // Int32.MaxValue. It is shown only for ESCPOS on roll paper, in the cell that
                    // is otherwise left free when the driver is ESCPOS.
                    if (this.Model.PrinterDriverId == PrinterDriver.ESCPOS && Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(207);
                        __builder2.AddComponentParameter(208, "Row", RuntimeHelpers.TypeCheck<int?>(5));
                        __builder2.AddComponentParameter(209, "Column", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddAttribute(210, "ChildContent", (RenderFragment)(__builder3 => {
                            TypeInference.CreateSLabelNumericTextBox_15<int>(__builder3, 211, 212, Loc.GetPosHardwareLineBeforeCut(), 213, 0, 214, 255, 215, Settings.LinesBeforeCut, 216,
                                EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.LinesBeforeCut = __value, Settings.LinesBeforeCut)));
                        }));
                        __builder2.CloseComponent();
                    }

                    __builder2.OpenComponent<GridLayoutItem>(217);
                    __builder2.AddComponentParameter(218, "Row", RuntimeHelpers.TypeCheck<int?>(6));
                    __builder2.AddComponentParameter(219, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddAttribute(220, "ChildContent", (RenderFragment)(__builder3 => {
                        // Here the order is TextField then ValueField, and the arguments are
                        // "Name" then "Id", so the mapping matches the other dropdowns. Writing
                        // Settings.PrintType re-renders the whole grid. For example, switching to
                        // roll paper adds columns 2 and 3 and moves the row 7 and 8 cells from
                        // column 1 to column 3.
                        TypeInference.CreateSLabelDropdownList_16<BasePosPrinterDialogContent.PrintType, PaperType>(__builder3, 221, 222, Loc.GetPosHardwarePaperType(), 223, PrintTypes, 224, "Name", 225, "Id", 226, Settings.PrintType, 227,
                            EventCallback.Factory.Create<PaperType>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.PrintType = __value, Settings.PrintType)));
                    }));
                    __builder2.CloseComponent();

                    if (Settings.PrintType == PaperType.ROLLPAPER)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(228);
                        __builder2.AddComponentParameter(229, "Row", RuntimeHelpers.TypeCheck<int?>(6));
                        __builder2.AddComponentParameter(230, "Column", RuntimeHelpers.TypeCheck<int?>(3));
                        __builder2.AddAttribute(231, "ChildContent", (RenderFragment)(__builder3 => {
                            // This is the roll-paper copy of the drawer dropdown. It uses the same
                            // PrinterTypes list and the same Settings.PrinterTypeIdDrawer field as
                            // the stacked copy in row 5.
                            TypeInference.CreateSLabelDropdownList_17<PosHardwarePrinterTypeDto, string>(__builder3, 232, 233, Loc.GetPosHardwareESCStandardDrawer(), 234, PrinterTypes, 235, "Id", 236, "Name", 237, Settings.PrinterTypeIdDrawer, 238,
                                EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.PrinterTypeIdDrawer = __value, Settings.PrinterTypeIdDrawer)));
                        }));
                        __builder2.CloseComponent();
                    }

                    // The cash-drawer switch is desktop-only. Its column follows the paper type: 3
                    // for roll paper and 1 otherwise, so with one column it stays visible under
                    // the other fields.
                    if (!MobileHelper.IsMobile)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(239);
                        __builder2.AddComponentParameter(240, "Row", RuntimeHelpers.TypeCheck<int?>(7));
                        __builder2.AddComponentParameter(241, "Column", RuntimeHelpers.TypeCheck<int?>(Settings.PrintType == PaperType.ROLLPAPER ? 3 : 1));
                        __builder2.AddAttribute(242, "ChildContent", (RenderFragment)(__builder3 => {
                            __builder3.OpenElement(243, "div");
                            __builder3.AddAttribute(244, "class", "switch-layout");
                            __builder3.AddContent(245, Loc.GetPosHardwareCashDrawerSupport());
                            __builder3.AddMarkupContent(246, "\r\n                        ");
                            // Turning this switch on has a visible effect only off roll paper.
                            // There it adds the stacked drawer dropdown in row 5, on the next
                            // render, if the driver is ESCPOS.
                            TypeInference.CreateSSmallSwitch_18<bool>(__builder3, 247, 248, Settings.CashDrawerSupport, 249,
                                EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.CashDrawerSupport = __value, Settings.CashDrawerSupport)), 250,
                                () => Settings.CashDrawerSupport);
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }

                    if (this.Model.PrinterDriverId == PrinterDriver.ESCPOS)
                    {
                        __builder2.OpenComponent<GridLayoutItem>(251);
                        __builder2.AddComponentParameter(252, "Row", RuntimeHelpers.TypeCheck<int?>(8));
                        // The column choice matches row 7. Roll paper puts the timeout in column
                        // 3, and any other paper puts it in column 1.
                        __builder2.AddComponentParameter(253, "Column", RuntimeHelpers.TypeCheck<int?>(Settings.PrintType == PaperType.ROLLPAPER ? 3 : 1));
                        __builder2.AddAttribute(254, "ChildContent", (RenderFragment)(__builder3 => {
                            // The timeout is passed limits of 1000 and 30000 milliseconds, and it
                            // is shown only for ESCPOS.
                            TypeInference.CreateSLabelNumericTextBox_19<int>(__builder3, 255, 256, Loc.GetPosHardwareTimeoutInMilliseconds(), 257, 1000, 258, 30000, 259, Settings.TimeoutInMilliseconds, 260,
                                EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Settings.TimeoutInMilliseconds = __value, Settings.TimeoutInMilliseconds)));
                        }));
                        __builder2.CloseComponent();
                    }

                    // The default switch is always rendered in the full layout. It binds the
                    // isDefault member rather than anything on Model or Settings.
                    __builder2.OpenComponent<GridLayoutItem>(261);
                    __builder2.AddComponentParameter(262, "Row", RuntimeHelpers.TypeCheck<int?>(9));
                    __builder2.AddComponentParameter(263, "Column", RuntimeHelpers.TypeCheck<int?>(1));
                    __builder2.AddAttribute(264, "ChildContent", (RenderFragment)(__builder3 => {
                        __builder3.OpenElement(265, "div");
                        __builder3.AddAttribute(266, "class", "switch-layout");
                        __builder3.AddContent(267, Loc.GetPosHardwareDefault());
                        __builder3.AddMarkupContent(268, "\r\n                    ");
                        // isDefault is read for Value, written by ValueChanged and named by the
                        // expression, so all three refer to the same member.
                        TypeInference.CreateSSmallSwitch_20<bool>(__builder3, 269, 270, isDefault, 271,
                            EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => isDefault = __value, isDefault)), 272,
                            () => isDefault);
                        __builder3.CloseElement();
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }

            // The style rules define .form-column and .switch-layout for the divs above. The two
            // Replace calls make every line ending CRLF without doubling any: for example,
            // "a\r\nb\nc" first becomes "a\nb\nc" and then "a\r\nb\r\nc".
            __builder.AddMarkupContent(273, @"<style>
    .form-column {
        display: flex;
        flex-direction: column;
        gap: 10px;
    }

    .switch-layout {
        display: flex;
        justify-content: space-between;
        align-items: center;
        padding-top: 10px;
    }
</style>".Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }
    }
}

namespace __Blazor.miteRen.Presentation.Client.Shared.Components.Print.PosPrinterDialogContent
{
    /// <summary>
    /// Each helper opens one generic component, so that C# infers TValues and TValue from the
    /// arguments at the call site. For example, InterfaceValues and a string value give
    /// SLabelDropdownList&lt;PosDeviceInterfaceValueDto, string&gt;. Every attribute comes with its
    /// own sequence number, and the parameter order fixes the argument order callers must follow.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// The dropdown gets both DefaultText and Value. OnChange is an untyped
        /// EventCallback&lt;object&gt; that runs next to the typed ValueChanged.
        /// </summary>
        public static void CreateSLabelDropdownList_0<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValues> __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, EventCallback<object> __arg4, int __seq5, string __arg5, int __seq6, TValue __arg6, int __seq7, EventCallback<TValue> __arg7)
        {
        // Attributes go out in the order Label, Data, ValueField, TextField, OnChange,
        // DefaultText, Value, ValueChanged. ValueField and TextField are both strings, so swapping
        // them at a call site still compiles.
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Data", __arg1);
        __builder.AddAttribute(__seq2, "ValueField", __arg2);
        __builder.AddAttribute(__seq3, "TextField", __arg3);
        __builder.AddAttribute(__seq4, "OnChange", __arg4);
        __builder.AddAttribute(__seq5, "DefaultText", __arg5);
        __builder.AddAttribute(__seq6, "Value", __arg6);
        __builder.AddAttribute(__seq7, "ValueChanged", __arg7);
        __builder.CloseComponent();
        }
        /// <summary>
        /// Min, Max and Value share TValue, so the limits must be literals of the same type
        /// as the bound field. For example, 0 and Int32.MaxValue are used for an int field.
        /// </summary>
        public static void CreateSLabelNumericTextBox_1<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TValue __arg1, int __seq2, TValue __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        // Min, Max and Value are added in that order, after the Label.
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Min", __arg1);
        __builder.AddAttribute(__seq2, "Max", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// Unlike _0, this helper takes OnChange before ValueField and adds a bool Enabled with no
        /// DefaultText. It is used for the communication-type dropdown.
        /// </summary>
        public static void CreateSLabelDropdownList_2<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValues> __arg1, int __seq2, EventCallback<object> __arg2, int __seq3, string __arg3, int __seq4, string __arg4, int __seq5, bool __arg5, int __seq6, TValue __arg6, int __seq7, EventCallback<TValue> __arg7)
        {
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Data", __arg1);
        __builder.AddAttribute(__seq2, "OnChange", __arg2);
        __builder.AddAttribute(__seq3, "ValueField", __arg3);
        __builder.AddAttribute(__seq4, "TextField", __arg4);
        __builder.AddAttribute(__seq5, "Enabled", __arg5);
        __builder.AddAttribute(__seq6, "Value", __arg6);
        __builder.AddAttribute(__seq7, "ValueChanged", __arg7);
        __builder.CloseComponent();
        }
        /// <summary>
        /// The switch gets the current value, a change callback, and an expression pointing at the
        /// bound member. The ValueExpression has to point at the same member that
        /// ValueChanged writes.
        /// </summary>
        public static void CreateSSmallSwitch_3<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, EventCallback<TValue> __arg1, int __seq2, Expression<Func<TValue>> __arg2)
        {
        __builder.OpenComponent<SSmallSwitch<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Value", __arg0);
        __builder.AddAttribute(__seq1, "ValueChanged", __arg1);
        __builder.AddAttribute(__seq2, "ValueExpression", __arg2);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This helper orders its parameters Min, Max, Label, which differs from _1. The caller
        /// therefore passes the decimal limits before the label text.
        /// </summary>
        public static void CreateSLabelNumericTextBox_4<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, TValue __arg1, int __seq2, string __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Min", __arg0);
        __builder.AddAttribute(__seq1, "Max", __arg1);
        __builder.AddAttribute(__seq2, "Label", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This has the same shape as _0 and serves the printer dropdown in the full layout.
        /// </summary>
        public static void CreateSLabelDropdownList_5<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValues> __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, EventCallback<object> __arg4, int __seq5, string __arg5, int __seq6, TValue __arg6, int __seq7, EventCallback<TValue> __arg7)
        {
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Data", __arg1);
        __builder.AddAttribute(__seq2, "ValueField", __arg2);
        __builder.AddAttribute(__seq3, "TextField", __arg3);
        __builder.AddAttribute(__seq4, "OnChange", __arg4);
        __builder.AddAttribute(__seq5, "DefaultText", __arg5);
        __builder.AddAttribute(__seq6, "Value", __arg6);
        __builder.AddAttribute(__seq7, "ValueChanged", __arg7);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This has the same shape as _3 and serves the QR support switch.
        /// </summary>
        public static void CreateSSmallSwitch_6<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, EventCallback<TValue> __arg1, int __seq2, Expression<Func<TValue>> __arg2)
        {
        __builder.OpenComponent<SSmallSwitch<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Value", __arg0);
        __builder.AddAttribute(__seq1, "ValueChanged", __arg1);
        __builder.AddAttribute(__seq2, "ValueExpression", __arg2);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This uses the Min, Max, Label order and serves the top margin box with int limits.
        /// </summary>
        public static void CreateSLabelNumericTextBox_7<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, TValue __arg1, int __seq2, string __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Min", __arg0);
        __builder.AddAttribute(__seq1, "Max", __arg1);
        __builder.AddAttribute(__seq2, "Label", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This has no OnChange, so a selection only runs the ValueChanged binding. It serves the
        /// protocol dropdown.
        /// </summary>
        public static void CreateSLabelDropdownList_8<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValues> __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, TValue __arg4, int __seq5, EventCallback<TValue> __arg5)
        {
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Data", __arg1);
        __builder.AddAttribute(__seq2, "ValueField", __arg2);
        __builder.AddAttribute(__seq3, "TextField", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This has the same shape as _3 and serves the diacritics switch.
        /// </summary>
        public static void CreateSSmallSwitch_9<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, EventCallback<TValue> __arg1, int __seq2, Expression<Func<TValue>> __arg2)
        {
        __builder.OpenComponent<SSmallSwitch<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Value", __arg0);
        __builder.AddAttribute(__seq1, "ValueChanged", __arg1);
        __builder.AddAttribute(__seq2, "ValueExpression", __arg2);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This uses the Min, Max, Label order and serves the bottom margin box.
        /// </summary>
        public static void CreateSLabelNumericTextBox_10<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, TValue __arg1, int __seq2, string __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Min", __arg0);
        __builder.AddAttribute(__seq1, "Max", __arg1);
        __builder.AddAttribute(__seq2, "Label", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// Data comes before Label here, which is the reverse of the other dropdown helpers. It
        /// serves the instruction-set dropdown.
        /// </summary>
        public static void CreateSLabelDropdownList_11<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, IEnumerable<TValues> __arg0, int __seq1, string __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, TValue __arg4, int __seq5, EventCallback<TValue> __arg5)
        {
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Data", __arg0);
        __builder.AddAttribute(__seq1, "Label", __arg1);
        __builder.AddAttribute(__seq2, "ValueField", __arg2);
        __builder.AddAttribute(__seq3, "TextField", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This uses the Label, Data, ValueField, TextField, Value, ValueChanged order and serves
        /// the stacked drawer dropdown in row 5.
        /// </summary>
        public static void CreateSLabelDropdownList_12<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValues> __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, TValue __arg4, int __seq5, EventCallback<TValue> __arg5)
        {
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Data", __arg1);
        __builder.AddAttribute(__seq2, "ValueField", __arg2);
        __builder.AddAttribute(__seq3, "TextField", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This uses the Min, Max, Label order and serves the left margin box.
        /// </summary>
        public static void CreateSLabelNumericTextBox_13<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, TValue __arg1, int __seq2, string __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Min", __arg0);
        __builder.AddAttribute(__seq1, "Max", __arg1);
        __builder.AddAttribute(__seq2, "Label", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This uses the Min, Max, Label order and serves the right margin box.
        /// </summary>
        public static void CreateSLabelNumericTextBox_14<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, TValue __arg1, int __seq2, string __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Min", __arg0);
        __builder.AddAttribute(__seq1, "Max", __arg1);
        __builder.AddAttribute(__seq2, "Label", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This uses the Label, Min, Max order and serves the lines-before-cut box, whose limits
        /// are 0 and 255.
        /// </summary>
        public static void CreateSLabelNumericTextBox_15<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TValue __arg1, int __seq2, TValue __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Min", __arg1);
        __builder.AddAttribute(__seq2, "Max", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// TextField is added before ValueField here. The caller passes "Name" then "Id" to match,
        /// so the field mapping is unchanged.
        /// </summary>
        public static void CreateSLabelDropdownList_16<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValues> __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, TValue __arg4, int __seq5, EventCallback<TValue> __arg5)
        {
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Data", __arg1);
        __builder.AddAttribute(__seq2, "TextField", __arg2);
        __builder.AddAttribute(__seq3, "ValueField", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This has the same shape as _12 and serves the roll-paper drawer dropdown at row 6,
        /// column 3.
        /// </summary>
        public static void CreateSLabelDropdownList_17<TValues, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValues> __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, TValue __arg4, int __seq5, EventCallback<TValue> __arg5)
        {
        __builder.OpenComponent<SLabelDropdownList<TValues, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Data", __arg1);
        __builder.AddAttribute(__seq2, "ValueField", __arg2);
        __builder.AddAttribute(__seq3, "TextField", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This has the same shape as _3 and serves the cash drawer support switch.
        /// </summary>
        public static void CreateSSmallSwitch_18<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, EventCallback<TValue> __arg1, int __seq2, Expression<Func<TValue>> __arg2)
        {
        __builder.OpenComponent<SSmallSwitch<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Value", __arg0);
        __builder.AddAttribute(__seq1, "ValueChanged", __arg1);
        __builder.AddAttribute(__seq2, "ValueExpression", __arg2);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This uses the Label, Min, Max order and serves the timeout box, with limits of 1000 and
        /// 30000.
        /// </summary>
        public static void CreateSLabelNumericTextBox_19<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TValue __arg1, int __seq2, TValue __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4)
        {
        __builder.OpenComponent<SLabelNumericTextBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Label", __arg0);
        __builder.AddAttribute(__seq1, "Min", __arg1);
        __builder.AddAttribute(__seq2, "Max", __arg2);
        __builder.AddAttribute(__seq3, "Value", __arg3);
        __builder.AddAttribute(__seq4, "ValueChanged", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// This has the same shape as _3 and serves the default switch bound to isDefault.
        /// </summary>
        public static void CreateSSmallSwitch_20<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, EventCallback<TValue> __arg1, int __seq2, Expression<Func<TValue>> __arg2)
        {
        __builder.OpenComponent<SSmallSwitch<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Value", __arg0);
        __builder.AddAttribute(__seq1, "ValueChanged", __arg1);
        __builder.AddAttribute(__seq2, "ValueExpression", __arg2);
        __builder.CloseComponent();
        }
    }
}

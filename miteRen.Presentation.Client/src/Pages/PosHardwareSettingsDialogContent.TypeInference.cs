/*
 * Lets the page's markup place generic input components without naming their type arguments. Each
 * helper takes the bound value together with its change callback and expression, so C# infers
 * TItem, T or TValue from them and the helper can open the closed component type. It then adds
 * every parameter under the sequence number its call site passes and closes the component. The
 * numeric box and check box helpers all forward to Bound, which sets only the three binding
 * parameters. The drop-down helper also adds its data, field names and settings fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Shared.Components.Controls;
using Telerik.Blazor.Components;

// The type-inference helpers PosHardwareSettingsDialogContent's compiled markup calls; the attribute
// names follow the inputs' parameters (Value/ValueChanged/ValueExpression, Data, TextField, ValueField,
// DropDownListSettings).
namespace __Blazor.miteRen.Presentation.Client.Pages.PosHardwareSettingsDialogContent
{
    internal static class TypeInference
    {
        /// <summary>
        /// TItem is inferred from __arg0, __arg1 and __arg2 together, so the three must agree: a
        /// decimal? value needs EventCallback&lt;decimal?&gt; and
        /// Expression&lt;Func&lt;decimal?&gt;&gt;, which closes SNumericTextBox&lt;decimal?&gt;.
        /// </summary>
        public static void CreateSNumericTextBox_0<TItem>(RenderTreeBuilder __builder, int seq, int __seq0, TItem __arg0, int __seq1, EventCallback<TItem> __arg1, int __seq2, Expression<Func<TItem>> __arg2)
            => Bound<SNumericTextBox<TItem>, TItem>(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2);

        public static void CreateSNumericTextBox_1<TItem>(RenderTreeBuilder __builder, int seq, int __seq0, TItem __arg0, int __seq1, EventCallback<TItem> __arg1, int __seq2, Expression<Func<TItem>> __arg2)
            => Bound<SNumericTextBox<TItem>, TItem>(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2);

        public static void CreateTelerikCheckBox_2<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, EventCallback<T> __arg1, int __seq2, Expression<Func<T>> __arg2)
            => Bound<TelerikCheckBox<T>, T>(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2);

        public static void CreateTelerikCheckBox_3<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, EventCallback<T> __arg1, int __seq2, Expression<Func<T>> __arg2)
            => Bound<TelerikCheckBox<T>, T>(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2);

        public static void CreateTelerikCheckBox_4<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, EventCallback<T> __arg1, int __seq2, Expression<Func<T>> __arg2)
            => Bound<TelerikCheckBox<T>, T>(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2);

        /// <summary>
        /// TItem comes from the element type of Data and TValue from Value, so they may differ, as
        /// with a list of records bound by a string ID. TextField and ValueField name TItem
        /// properties from which the list reads the shown text and the bound value.
        /// </summary>
        public static void CreateTelerikDropDownList_5<TItem, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, IEnumerable<TItem> __arg0, int __seq1, string __arg1, int __seq2, string __arg2, int __seq3, TValue __arg3, int __seq4, EventCallback<TValue> __arg4, int __seq5, Expression<Func<TValue>> __arg5, int __seq6, RenderFragment __arg6)
        {
            __builder.OpenComponent<TelerikDropDownList<TItem, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "TextField", __arg1);
            __builder.AddComponentParameter(__seq2, "ValueField", __arg2);
            __builder.AddComponentParameter(__seq3, "Value", __arg3);
            __builder.AddComponentParameter(__seq4, "ValueChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueExpression", __arg5);
            // The settings fragment is passed as one more component parameter, after the three
            // binding parameters.
            __builder.AddComponentParameter(__seq6, "DropDownListSettings", __arg6);
            __builder.CloseComponent();
        }

        public static void CreateSNumericTextBox_6<TItem>(RenderTreeBuilder __builder, int seq, int __seq0, TItem __arg0, int __seq1, EventCallback<TItem> __arg1, int __seq2, Expression<Func<TItem>> __arg2)
            => Bound<SNumericTextBox<TItem>, TItem>(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2);

        /// <summary>
        /// Value, ValueChanged and ValueExpression are the three parameters that two-way binding on
        /// Value supplies. The constraint is needed because OpenComponent&lt;TComponent&gt; only
        /// accepts IComponent types.
        /// </summary>
        private static void Bound<TComponent, T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, EventCallback<T> __arg1, int __seq2, Expression<Func<T>> __arg2)
            where TComponent : IComponent
        {
            // Parameters must follow OpenComponent directly and come before CloseComponent,
            // because the builder rejects attribute frames added after any other frame.
            __builder.OpenComponent<TComponent>(seq);
            // Each sequence number comes from the caller and has to stay the same on every render
            // of that call site, so the renderer can match old and new frames when it diffs.
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            __builder.AddComponentParameter(__seq1, "ValueChanged", __arg1);
            __builder.AddComponentParameter(__seq2, "ValueExpression", __arg2);
            __builder.CloseComponent();
        }
    }
}

/*
 * Lets the loyalty card dialog's markup place generic numeric and date inputs. Each helper's type
 * argument is inferred from the value and callback passed for that input. The numeric boxes and
 * labelled boxes whose call sites pass the same parameters share one private builder per
 * component. The date input and the last numeric box, which take other parameters, build their
 * components inline. The numeric suffixes count call sites across all components, so _3 belongs to
 * the date input between labelled boxes _2 and _4.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Shared.Components.Controls;

// The type-inference helpers LoyalityCardDialogContent's compiled markup calls; the attribute
// names follow the inputs' parameters (Arrows, ReadOnly, Format, Max, Id, Value/ValueChanged).
namespace __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent
{
    internal static class TypeInference
    {
        /// <summary>
        /// _0 and _1 take identical arguments and both forward to NumericTextBox. Their names
        /// differ only because each serves its own call site.
        /// </summary>
        public static void CreateSNumericTextBox_0<TItem>(RenderTreeBuilder __builder, int seq, int __seq0, bool __arg0, int __seq1, bool __arg1, int __seq2, TItem __arg2, int __seq3, EventCallback<TItem> __arg3, int __seq4, Expression<Func<TItem>> __arg4)
            => NumericTextBox(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4);

        public static void CreateSNumericTextBox_1<TItem>(RenderTreeBuilder __builder, int seq, int __seq0, bool __arg0, int __seq1, bool __arg1, int __seq2, TItem __arg2, int __seq3, EventCallback<TItem> __arg3, int __seq4, Expression<Func<TItem>> __arg4)
            => NumericTextBox(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4);

        /// <summary>
        /// The two bools come first, before the bound value, in the same order they are added as
        /// Arrows and ReadOnly.
        /// </summary>
        private static void NumericTextBox<TItem>(RenderTreeBuilder __builder, int seq, int __seq0, bool __arg0, int __seq1, bool __arg1, int __seq2, TItem __arg2, int __seq3, EventCallback<TItem> __arg3, int __seq4, Expression<Func<TItem>> __arg4)
        {
            __builder.OpenComponent<SNumericTextBox<TItem>>(seq);
            __builder.AddComponentParameter(__seq0, "Arrows", __arg0);
            __builder.AddComponentParameter(__seq1, "ReadOnly", __arg1);
            __builder.AddComponentParameter(__seq2, "Value", __arg2);
            __builder.AddComponentParameter(__seq3, "ValueChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "ValueExpression", __arg4);
            __builder.CloseComponent();
        }

        /// <summary>
        /// No ValueExpression is passed here, so T is inferred from __arg4 and __arg5 alone: a
        /// decimal value with an EventCallback&lt;decimal&gt; closes
        /// SLabelNumericTextBox&lt;decimal&gt;.
        /// </summary>
        public static void CreateSLabelNumericTextBox_2<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5)
            => LabelNumericTextBox(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5);

        public static void CreateSLabelNumericTextBox_4<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5)
            => LabelNumericTextBox(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5);

        public static void CreateSLabelNumericTextBox_5<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5)
            => LabelNumericTextBox(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5);

        /// <summary>
        /// Label and Format are strings. Label is added first and Format sits between ReadOnly and
        /// Value, matching the argument order of the three callers.
        /// </summary>
        private static void LabelNumericTextBox<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5)
        {
            __builder.OpenComponent<SLabelNumericTextBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Arrows", __arg1);
            __builder.AddComponentParameter(__seq2, "ReadOnly", __arg2);
            __builder.AddComponentParameter(__seq3, "Format", __arg3);
            __builder.AddComponentParameter(__seq4, "Value", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.CloseComponent();
        }

        /// <summary>
        /// T is inferred from the value and its callback, so a DateTime? value needs an
        /// EventCallback&lt;DateTime?&gt; and closes SLabelDateInput&lt;DateTime?&gt;.
        /// </summary>
        public static void CreateSLabelDateInput_3<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, T __arg2, int __seq3, EventCallback<T> __arg3)
        {
            __builder.OpenComponent<SLabelDateInput<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "ReadOnly", __arg1);
            __builder.AddComponentParameter(__seq2, "Value", __arg2);
            __builder.AddComponentParameter(__seq3, "ValueChanged", __arg3);
            __builder.CloseComponent();
        }

        /// <summary>
        /// Max has type TItem too, so it joins the inference with the value. A decimal Max beside a
        /// decimal? Value infers decimal?, because decimal converts implicitly to decimal?.
        /// </summary>
        public static void CreateSNumericTextBox_6<TItem>(RenderTreeBuilder __builder, int seq, int __seq0, bool __arg0, int __seq1, string __arg1, int __seq2, TItem __arg2, int __seq3, string __arg3, int __seq4, TItem __arg4, int __seq5, EventCallback<TItem> __arg5, int __seq6, Expression<Func<TItem>> __arg6)
        {
            __builder.OpenComponent<SNumericTextBox<TItem>>(seq);
            __builder.AddComponentParameter(__seq0, "Arrows", __arg0);
            __builder.AddComponentParameter(__seq1, "Format", __arg1);
            __builder.AddComponentParameter(__seq2, "Max", __arg2);
            // Id is a plain string parameter, added between Max and the binding parameters.
            __builder.AddComponentParameter(__seq3, "Id", __arg3);
            __builder.AddComponentParameter(__seq4, "Value", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.AddComponentParameter(__seq6, "ValueExpression", __arg6);
            __builder.CloseComponent();
        }
    }
}

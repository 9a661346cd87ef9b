/*
 * Places three generic drop-down lists on the portrait parameters page. Two are SDropDownList
 * instances that take data, field names, width and a bound value, one of which also takes a
 * settings fragment. The third is a TelerikDropDownList that also takes a placeholder. In each,
 * TItem is inferred from the Data sequence and TValue from the value, callback and expression.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace __Blazor.miteRen.Presentation.Client.Shared.Components.Register.SettingsParametersPortrait
{
    /// <summary>
    /// Generic-component helpers that the Razor compiler writes beside a component's render tree; the
    /// portrait parameters page calls them from its hand-written BuildRenderTree. Each one opens the
    /// list with its parameters in the order of its call site.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// The fields go ValueField then TextField here but TextField then ValueField in _1. Both
        /// are matched by name, and what the renderer relies on is each sequence number staying
        /// fixed.
        /// </summary>
        public static void CreateSDropDownList_0<TItem, TValue>(RenderTreeBuilder __builder, int seq,
            int __seq0, IEnumerable<TItem> __arg0, int __seq1, string __arg1, int __seq2, string __arg2,
            int __seq3, string __arg3, int __seq4, TValue __arg4, int __seq5, EventCallback<TValue> __arg5,
            int __seq6, Expression<System.Func<TValue>> __arg6, int __seq7, RenderFragment __arg7)
        {
            // The global:: prefix is required because inside the __Blazor.miteRen namespace a bare
            // miteRen would resolve to __Blazor.miteRen rather than the root namespace.
            __builder.OpenComponent<global::miteRen.Common.UI.Shared.Components.SDropDownList<TItem, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "ValueField", __arg1);
            __builder.AddComponentParameter(__seq2, "TextField", __arg2);
            __builder.AddComponentParameter(__seq3, "Width", __arg3);
            __builder.AddComponentParameter(__seq4, "Value", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.AddComponentParameter(__seq6, "ValueExpression", __arg6);
            // This uses AddAttribute instead of AddComponentParameter. On a component frame both
            // hand the fragment to the DropDownListSettings parameter.
            __builder.AddAttribute(__seq7, "DropDownListSettings", __arg7);
            __builder.CloseComponent();
        }

        /// <summary>
        /// Same as _0 but without a settings fragment, so this list keeps its default settings.
        /// </summary>
        public static void CreateSDropDownList_1<TItem, TValue>(RenderTreeBuilder __builder, int seq,
            int __seq0, IEnumerable<TItem> __arg0, int __seq1, string __arg1, int __seq2, string __arg2,
            int __seq3, string __arg3, int __seq4, TValue __arg4, int __seq5, EventCallback<TValue> __arg5,
            int __seq6, Expression<System.Func<TValue>> __arg6)
        {
            __builder.OpenComponent<global::miteRen.Common.UI.Shared.Components.SDropDownList<TItem, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "TextField", __arg1);
            __builder.AddComponentParameter(__seq2, "ValueField", __arg2);
            __builder.AddComponentParameter(__seq3, "Width", __arg3);
            __builder.AddComponentParameter(__seq4, "Value", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.AddComponentParameter(__seq6, "ValueExpression", __arg6);
            __builder.CloseComponent();
        }

        /// <summary>
        /// Placeholder and Width are both strings, so a call that swaps them still compiles. Only
        /// their positions keep each value under the right name.
        /// </summary>
        public static void CreateTelerikDropDownList_2<TItem, TValue>(RenderTreeBuilder __builder, int seq,
            int __seq0, IEnumerable<TItem> __arg0, int __seq1, string __arg1, int __seq2, string __arg2,
            int __seq3, string __arg3, int __seq4, string __arg4, int __seq5, TValue __arg5,
            int __seq6, EventCallback<TValue> __arg6, int __seq7, Expression<System.Func<TValue>> __arg7)
        {
            __builder.OpenComponent<global::Telerik.Blazor.Components.TelerikDropDownList<TItem, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "TextField", __arg1);
            __builder.AddComponentParameter(__seq2, "ValueField", __arg2);
            __builder.AddComponentParameter(__seq3, "Placeholder", __arg3);
            __builder.AddComponentParameter(__seq4, "Width", __arg4);
            __builder.AddComponentParameter(__seq5, "Value", __arg5);
            __builder.AddComponentParameter(__seq6, "ValueChanged", __arg6);
            __builder.AddComponentParameter(__seq7, "ValueExpression", __arg7);
            __builder.CloseComponent();
        }
    }
}

/*
 * Telerik editor that starts in Div edit mode with a fixed toolbar of formatting, alignment, list
 * and link tools.
 */
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using Telerik.Blazor.Components;
using Telerik.Blazor;
using Telerik.Blazor.Components.Editor;


namespace miteRen.Common.UI.Shared.Components.Controls
{
    public class SEditor : TelerikEditor
    {
        [Parameter]
        public bool TextSelector { get; set; }

        /// <summary>
        /// The list is static, so every editor holds this same instance as its Tools.
        /// </summary>
        public static List<IEditorTool> Default = new List<IEditorTool>()
        {
               new EditorButtonGroup(new Bold(), new Italic(), new Underline()),
               new Format(),
               new EditorButtonGroup(new AlignLeft(), new AlignCenter(), new AlignRight(), new AlignJustify()),
               new EditorButtonGroup(new UnorderedList(), new OrderedList(), new Indent(), new Outdent()),
               new EditorButtonGroup(new CreateLink(), new Unlink()),
        };

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Set after base initialization, so these replace any EditMode or Tools given in the
            // first set of parameters.
            EditMode = EditorEditMode.Div;
            Tools = Default;
        }
    }
}

/*
 * Supplies a draft name to a dialog: the parameter is handed back through GetComponentData, and
 * the text box gets focus after the first render.
 */
using miteRen.Common.Attributes;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Invoice
{
    public partial class InvoiceDraftNameDialogContent : IComponentDataProvider
    {
        [Inject]
        [PropertyLoc]
        ClientLocalizer Loc { get; set; }

        [Parameter]
        public string DraftName { get; set; }

        STextBox Input { get; set; }

        /// <summary>
        /// Returns the current DraftName as the dialog's data, which may be null if it was never
        /// set.
        /// </summary>
        public async Task<object> GetComponentData()
        {
            return await Task.FromResult(DraftName);
        }

        protected async Task InputAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Focus is set only on the first render, so re-renders don't move focus; the null
            // check skips it if Input isn't assigned.
            if (firstRender && Input != null)
            {
                await Task.Delay(10);
                await Input.Focus();
            }
        }
    }
}

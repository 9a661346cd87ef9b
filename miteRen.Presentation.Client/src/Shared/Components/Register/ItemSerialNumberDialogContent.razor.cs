/*
 * Holds a serial number for an item and returns it as the component's data from GetComponentData.
 */
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class ItemSerialNumberDialogContent : IComponentDataProvider
    {
        [Inject]
        private ClientLocalizer Loc { get; set; }

       [Parameter]
        public int MaxLength { get; set; }

        [Parameter]
        public string ItemId { get; set; } = string.Empty;

        /// <summary>
        /// Starts empty, so GetComponentData yields an empty string when nothing is entered.
        /// </summary>
        private string Value { get; set; } = string.Empty;

        public async Task<object> GetComponentData()
        {
            return await Task.FromResult(Value);
        }
    }
}

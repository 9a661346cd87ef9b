/*
 * Renders the main settings menu as one option card with five entries, each of which moves the
 * cascaded register view model to a settings state. The card model is rebuilt from localized
 * titles each time it is read. Each entry's click goes through NavigateTo, which passes the chosen
 * RegisterPortraitState to ViewModel.GoToState and returns its task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Model.Card;
using miteRen.Core.Application.Client.Common;
using miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    /// <summary>
    /// Settings portrait component - main settings menu with options
    /// </summary>
    public class SettingsPortrait : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SCardList>(0);
            builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((builder2) => {
                builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Card.SOptionCard>(2);
                builder2.AddComponentParameter(3, "Model", OptionsCard);
                builder2.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Supplied by an ancestor component. NavigateTo uses it on every click, so if no view
        /// model is cascaded, a click fails with a null reference.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel ViewModel { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Rebuilt on every read, so each render gets fresh items and closures with the current
        /// localized titles. The five entries map one to one onto the settings states.
        /// </summary>
        private SOptionCardModel OptionsCard => new SOptionCardModel
        {
            Items = new List<SOptionCardItem>
            {
                new SOptionCardItem { Title = Loc.GetSettingsTaxOffice(), OnClick = () => NavigateTo(RegisterPortraitState.SettingsTaxOffice) },
                new SOptionCardItem { Title = Loc.GetSettingsPrintersAndScanners(), OnClick = () => NavigateTo(RegisterPortraitState.SettingsPrintersAndScanners) },
                new SOptionCardItem { Title = Loc.GetSettingsParameters(), OnClick = () => NavigateTo(RegisterPortraitState.SettingsParameters) },
                new SOptionCardItem { Title = Loc.GetButtonsLanguages(), OnClick = () => NavigateTo(RegisterPortraitState.SettingsLanguages) },
                new SOptionCardItem { Title = Loc.GetSettingsUpgradeUpgrade(), OnClick = () => NavigateTo(RegisterPortraitState.SettingsUpgrade) }
            }
        };

        private Task NavigateTo(RegisterPortraitState state)
        {
            // Returns GoToState's task unchanged, so any waiting on the state change happens in
            // the caller.
            return ViewModel.GoToState(state, true, null);
        }
    }
}

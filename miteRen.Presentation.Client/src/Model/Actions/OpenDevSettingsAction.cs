/*
 * Navigates the Blazor app to the settings page; the action is always allowed, and the context
 * must be the NavigationManager itself.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class OpenDevSettingsAction : PosAction
	{
        public OpenDevSettingsAction(IPosAction action) : base(action)
        {
        }

		public override Task<bool> OnBeforeExecute(object context)
        {
            return Task.FromResult(true);
        }

        public override Task OnExecute(object context)
        {
            try
            {
                // A context of any other type throws on this cast and is swallowed; the two false
                // arguments mean no forced reload and no history replacement.
                var navigationManager = (NavigationManager)context;
                navigationManager?.NavigateTo("/settings", false, false);
            }
            catch
            {
            }

            return Task.CompletedTask;
        }
    }
}

/*
 * Blazor test page code-behind with a key pad confirmation handler that completes at once without
 * using the value.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Model;

namespace miteRen.Presentation.Client.Pages.Test
{
    public partial class KeyPadTest
    {
        private async Task OnValueConfirmed(NumericKeyPadValue value)
        {
            await Task.CompletedTask;
        }
    }
}

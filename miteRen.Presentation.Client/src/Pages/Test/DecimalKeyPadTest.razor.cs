/*
 * Blazor test page code-behind whose key pad confirmation handler receives a value and discards
 * it.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Model;

namespace miteRen.Presentation.Client.Pages.Test
{
    public partial class DecimalKeyPadTest
    {
        private async Task OnValueConfirmed(NumericKeyPadValue value)
        {
            await Task.CompletedTask;
        }
    }
}

using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;

namespace Shared.Tests;

public class RegisterStateTests
{
    /// <summary>
    /// The static portrait GoToState, called while no register view model has been built (none is in
    /// these tests), changes the state and reports it.
    /// </summary>
    [Fact]
    public async Task The_static_GoToState_works_before_any_view_model_exists()
    {
        RegisterStateChanged? changed = null;

        Assert.True(await RegisterStateViewModel.GoToState(RegisterPortraitState.Invoice, c => { changed = c; return Task.CompletedTask; }));

        Assert.Equal(RegisterInvoiceState.Invoice, changed!.State);
    }
}

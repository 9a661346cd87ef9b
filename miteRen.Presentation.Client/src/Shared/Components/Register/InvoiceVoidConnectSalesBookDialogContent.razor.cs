/*
 * Gathers the data that links a voided invoice to a sales book entry and checks it with rules
 * chosen by the country in the common parameters. The caller reads the model through
 * GetComponentData and calls IsValid. IsValid sets per-field match flags and a general error flag,
 * queues a rerender, and returns true only when the general error is clear.
 */
using System.Text.RegularExpressions;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceVoidConnectSalesBookDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;
    [Inject]
    private ICommonParametersLoader ParametersLoader { get; set; } = default!;


    private InvoiceVoidSalesBookConnectionModel Model { get; set; } = new();
    private bool GeneralError { get; set; } = false;

    private bool? InvoiceMatch { get; set; }

    private bool? SerialMatch { get; set; }

    private bool? SetMatch { get; set; }

    /// <summary>
    /// Falls back to Serbia while no common parameters are loaded, so the Serbian rules apply until
    /// then.
    /// </summary>
    private Country Country
    {
        get
        {
            return ParametersLoader.CommonParameters?.Country ?? Country.Serbia;
        }
    }

    public async Task<object> GetComponentData()
    {
        return await Task.FromResult(Model);
    }

    public async Task<bool> IsValid()
    {
        if (Country == Country.Serbia)
        {
            var regex = new Regex(@"^\d{4}-\d{7}$", RegexOptions.Compiled);
            var regex1 = new Regex(@"^\d{2}$");
            // For example, serial "1234-5678901" matches and "12-345" does not; set "07" matches
            // and "7" does not.
            SerialMatch = regex.IsMatch(Model.SerialNumber);
            SetMatch = regex1.IsMatch(Model.SetNumber);
            // For Serbia, a failed serial or set match counts as an error, as do an empty invoice
            // number and a date that is null or DateTime.MinValue.
            GeneralError = string.IsNullOrEmpty(Model.InvoiceNumber) || SetMatch == false || SerialMatch == false || Model.InvoiceDate == null || Model.InvoiceDate == DateTime.MinValue;
        }
        else
        {
            var regex = new Regex(@"^\d{1,20}$", RegexOptions.Compiled);
            var regex1 = new Regex(@"^\d{1,7}$", RegexOptions.Compiled);
            InvoiceMatch = regex.IsMatch(Model.InvoiceNumber);
            SerialMatch = regex1.IsMatch(Model.SerialNumber);
            // Here the match flags are set but left out of the error, so IsValid fails only on an
            // empty invoice number or a null or MinValue date.
            GeneralError = string.IsNullOrEmpty(Model.InvoiceNumber) || Model.InvoiceDate == null || Model.InvoiceDate == DateTime.MinValue;
        }

        await InvokeAsync(StateHasChanged);

        return !GeneralError;
    }
}

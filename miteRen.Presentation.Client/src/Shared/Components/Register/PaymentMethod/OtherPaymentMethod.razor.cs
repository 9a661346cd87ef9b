/*
 * Payment-method list for the "other" option: it takes its behaviour from BasePaymentMethodList
 * and adds only an injected localizer for translated text.
 */
using miteRen.Common.Enumerations;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.DTOs;
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public partial class OtherPaymentMethod : BasePaymentMethodList
{
    /// <summary>
    /// Supplied by dependency injection when the component is created.
    /// </summary>
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;
}

/*
 * Renders the toasts held by the toast service. It re-renders whenever the service raises
 * OnChanged, and unsubscribes in Dispose so the service stops calling a removed component.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Presentation.Client.Model.Toast;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Toast
{
    public partial class ToastHost : ComponentBase, IDisposable
    {
        [Inject]
        private IToastService ToastService { get; set; } = default!;

        protected override void OnInitialized()
        {
            ToastService.OnChanged += ToastsChanged;
        }

        private void ToastsChanged()
        {
            // OnChanged may fire off the render context, so the refresh goes through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Lower-cases the severity name into the class, e.g. a closing toast of severity Error
        /// gives "toast toast-error toast-closing".
        /// </summary>
        private static string GetToastClass(ToastMessage toast)
        {
            var closing = toast.IsClosing ? " toast-closing" : string.Empty;

            return $"toast toast-{toast.Severity.ToString().ToLowerInvariant()}{closing}";
        }

        public void Dispose()
        {
            ToastService.OnChanged -= ToastsChanged;
        }
    }
}

/*
 * Controls register login. It reports the register state together with an error title and message,
 * reports a wizard step, and logs cashiers in, switches them and logs them out. CurrentCashier
 * exposes the signed-in cashier.
 */
using miteRen.Common.DTOs.Cashier;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IRegisterLoginService
    {
        Task<(RegisterState state, string errorTitle, string errorMessage)> RequestState();
        Task<RegisterState> SkipPrinterFix();
        Task<int> RequestWizardStep();

        CashierDto CurrentCashier{ get; }
        ValueTask<bool> Login(GetCashierQuery query);
        ValueTask<bool> ChangeCashier(GetCashierQuery query);
        /// <summary>Switches the cashier of the open invoice, whatever the register state.</summary>
        Task<bool> ChangeCashierOnInvoice(GetCashierQuery query);
        bool Logout();
    }
}

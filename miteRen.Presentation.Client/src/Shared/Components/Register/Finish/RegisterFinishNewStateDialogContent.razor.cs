/*
 * Shows the register balance as it will be after booking: AmountToBook is added to the booked
 * balance and the unbooked balance is cleared.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public partial class RegisterFinishNewStateDialogContent : ComponentBase
{
    [Parameter]
    public RegisterBalanceDto RegisterBalance { get; set; } = new();

    [Parameter]
    public decimal AmountToBook { get; set; }

    private decimal NewBookedBalance
    {
        get
        {
            // A missing BookedBalance counts as zero, so booked 100 plus an amount of 25 gives
            // 125.
            return RegisterBalance!.BookedBalance.GetValueOrDefault() + AmountToBook;
        }
    }

    private decimal NewUnbookedBalance
    {
        get
        {
            return decimal.Zero;
        }
    }

    private decimal NewTotalBalance
    {
        get
        {
            // Because the unbooked part is zero, the total always equals the new booked balance.
            return NewBookedBalance + NewUnbookedBalance;
        }
    }
}

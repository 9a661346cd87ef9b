using System.Reflection;
using miteRen.Common.DTOs.Register;
using miteRen.Presentation.Client.Shared.Components.Register.Finish;

namespace Shared.Tests;

public class RegisterFinishDialogContentTests
{
    /// <summary>Grouping by cashier is kept with the "all cashiers" entry (empty id) and turned off for a single cashier.</summary>
    [Theory]
    [InlineData("", true)]
    [InlineData("K1", false)]
    public void Choosing_a_cashier_keeps_grouping_only_for_all_cashiers(string cashierId, bool grouped)
    {
        var content = new RegisterFinishDialogContent();
        var data = (RegisterReportDto)typeof(RegisterFinishDialogContent).GetProperty("Data", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(content)!;
        data.GroupCashiers = true;
        data.CashierId = cashierId;

        typeof(RegisterFinishDialogContent).GetMethod("CashierChanged", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(content, null);

        Assert.Equal(grouped, data.GroupCashiers);
    }
}

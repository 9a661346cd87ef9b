/*
 * Builds the two navigation menus of the register screen: a landscape menu whose items carry an
 * InvoiceState, and a portrait menu whose items carry a PortraitState. Both methods refill one
 * shared list field and return that same instance, so a list from an earlier call changes whenever
 * either method runs again. Some items appear only under conditions. The delivery-notes item needs
 * the AllowDeliveryNotes parameter, and the portrait cash-management item needs a valid register
 * from the parameter loader. The other items are always added, in a fixed order.
 */
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Services;

public class RegisterMenuService
{
    public RegisterMenuService(ClientLocalizer loc, ICommonParametersLoader parameterLoader)
    {
        this.Loc = loc;
        this.ParameterLoader = parameterLoader;
    }

    public ClientLocalizer Loc { get; }
    public ICommonParametersLoader ParameterLoader { get; }

    /// <summary>
    /// The one list both Get methods fill and return. Callers get a reference to this field, not a
    /// copy, so they must not expect it to stay the same across calls.
    /// </summary>
    private readonly IList<RegisterMenuItem> MenuItems = [];

    /// <summary>
    /// Menu item identifiers. They are public constants so code outside this class can match a
    /// selected item's Id against them.
    /// </summary>
    public const string SaleOfGoods = "miSaleOfGoods";
    public const string IssuedInvoices = "miIssuedInvoices";
    public const string IssuedDeliveryNotes = "miIssuedDeliveryNotes";
    public const string DeliveryNoteFinish = "miDeliveryNoteFinish";
    public const string Synchrhonize = "miSynchronize";
    public const string RegisterFinish = "miRegisterFinish";
    public const string RegisterCashManagement = "miRegisterCashManagement";
    public const string Reports = "miReports";
    public const string Settings = "miSettings";
    public const string Logout = "miLogout";

    
    /// <summary>
    /// Landscape menu. Only the first four items set InvoiceState. RegisterFinish, Reports and
    /// Logout leave it at its default, so a consumer tells them apart by Id.
    /// </summary>
    public IList<RegisterMenuItem> GetMenuItems()
    {
        // The list is a field, so without clearing it each call would append another full set of
        // items after the previous ones.
        MenuItems.Clear();

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = SaleOfGoods,
            Text = Loc.GetRegisterNavigationSaleOfGoods(),
            Icon = "shopping-cart",
            InvoiceState = RegisterInvoiceState.ReadyToEdit,
        });

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = IssuedInvoices,
            Text = Loc.GetRegisterNavigationIssuedInvoices(),
            Icon = "receipt",
            InvoiceState = RegisterInvoiceState.IssuedInvoices,
        });

        // If CommonParameters is still null, the ?? makes the test false, so the delivery-notes
        // item stays hidden until parameters are loaded and allow it.
        if (ParameterLoader.CommonParameters?.AllowDeliveryNotes ?? false)
        {
            MenuItems.Add(new RegisterMenuItem()
            {
                Id = IssuedDeliveryNotes,
                Text = Loc.GetRegisterNavigationIssuedDeliveryNotes(),
                Icon = "truck",
                InvoiceState = RegisterInvoiceState.IssuedDeliveryNotes,
            });
        }

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = Synchrhonize,
            Text = Loc.GetRegisterNavigationSynchronization(),
            Icon = "sync",
            InvoiceState = RegisterInvoiceState.Synchronize,
        });

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = RegisterFinish,
            Text = Loc.GetRegisterNavigationRegisterFinish(),
            Icon = "print",
        });

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = Reports,
            Text = Loc.GetRegisterNavigationReports(),
            Icon = "file-lines",
        });

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = Logout,
            Text = Loc.GetRegisterNavigationLogout(),
            Icon = "sign-out",
        });

        return MenuItems;
    }

    /// <summary>
    /// Portrait menu. Each item is tagged with a PortraitState, and the order differs from the
    /// landscape menu: sales first, then lists, cash, daily takings, sync and settings.
    /// </summary>
    public IList<RegisterMenuItem> GetPortraitMenuItems()
    {
        MenuItems.Clear();

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = IssuedInvoices,
            Text = Loc.GetPortraitToolbarSales(),
            Icon = "shopping-cart",
            PortraitState = RegisterPortraitState.NewInvoice,
        });

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = IssuedInvoices,
            Text = Loc.GetRegisterNavigationIssuedInvoices(),
            Icon = "receipt",
            PortraitState = RegisterPortraitState.IssuedInvoicesList,
        });

        // Same rule as in the landscape menu: with null parameters or AllowDeliveryNotes false, no
        // delivery-notes entry is added.
        if (ParameterLoader.CommonParameters?.AllowDeliveryNotes ?? false)
        {
            MenuItems.Add(new RegisterMenuItem()
            {
                Id = IssuedDeliveryNotes,
                Text = Loc.GetRegisterNavigationIssuedDeliveryNotes(),
                Icon = "truck",
                PortraitState = RegisterPortraitState.IssuedDeliveryNotes,
            });
        }

        // Cash management is offered only when RegisterInfoDto.IsRegisterValid accepts the
        // loader's current Register.
        if (miteRen.Common.DTOs.RegisterInfoDto.IsRegisterValid(ParameterLoader.Register)) 
        {
            MenuItems.Add(new RegisterMenuItem()
            {
                Id = RegisterCashManagement,
                Text = Loc.GetRegisterNavigationCashManagement(),
                Icon = "pay",
                PortraitState = RegisterPortraitState.RegisterCashManagement,
            });
        }

        // This item reuses the RegisterFinish id but shows the daily-takings text and maps to
        // RegisterPortraitState.RegisterFinish.
        MenuItems.Add(new RegisterMenuItem()
        {
            Id = RegisterFinish,
            Text = Loc.GetRegisterNavigationDailyTakings(),
            Icon = "money-bills",
            PortraitState = RegisterPortraitState.RegisterFinish,
        });
        MenuItems.Add(new RegisterMenuItem()
        {
            Id = Synchrhonize,
            Text = Loc.GetRegisterNavigationSynchronization(),
            Icon = "sync",
            PortraitState = RegisterPortraitState.Synchronization,
        });

        MenuItems.Add(new RegisterMenuItem()
        {
            Id = Settings,
            Text = Loc.GetRegisterNavigationSettings(),
            Icon = "settings",
            PortraitState = RegisterPortraitState.Settings,
        });

        return MenuItems;
    }
}

/*
 * Holds the point-of-sale client's table of keyboard actions and hands it out by id or as a list;
 * each action pairs an id with a caption, a group and a key binding. The constructor fills the
 * table with fixed defaults, so lookups work before anything else runs. InitializeAsync then asks
 * the terminal service whether a POS terminal exists and moves the Ctrl modifier between the cash
 * and card payment bindings on F10. That work runs as one cached task shared by all callers, and
 * it is restarted only after a failure or cancellation. The bindings are changed in place, so
 * action objects already handed out see the new modifiers.
 */
using GeneratedLocalization.miteRen.Common.Localization;

using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Services.PosTerminal;

namespace miteRen.Presentation.Client.Services.Actions;

/// <summary>
/// Implements IActionRepository over an in-memory dictionary keyed by PosActionId. Nothing is ever
/// removed from it, and after construction only the payment modifiers change.
/// </summary>
public class PosActionRepository : IActionRepository
{
    #region Dependency injection

    /// <summary>
    /// Used only by InitializePaymentShortcutsAsync to decide which payment method gets the plain
    /// F10 key.
    /// </summary>
    private readonly IPosTerminalService TerminalService;

    #endregion

    #region Shared variables

    /// <summary>
    /// The one payment-shortcut initialization in flight or finished. It stays null until the first
    /// InitializeAsync call, and it is read and replaced only while _initializationLock is held.
    /// </summary>
    private Task _initializationTask;

    #endregion

    #region Properties

    /// <summary>
    /// Localizer that supplies captions and group names; it is read only while LoadDefaultActions
    /// builds the table.
    /// </summary>
    private CommonLocalizer Loc { get; set; }
    /// <summary>
    /// Guards the check-and-start of _initializationTask, so that callers racing into
    /// InitializeAsync cannot start two initializations.
    /// </summary>
    private readonly Lock _initializationLock = new Lock();
    /// <summary>
    /// The action table. Each id may appear once, because LoadDefaultActions uses Add, which throws
    /// on a duplicate key. The PosAction objects stored here are the same ones returned to callers.
    /// </summary>
    private Dictionary<PosActionId, IPosAction> Actions { get; set; } = new Dictionary<PosActionId, IPosAction>();

    #endregion

    #region Constructors

    /// <summary>
    /// Builds the full default table at construction, so GetActionById and GetActions never need
    /// InitializeAsync first; only the payment modifiers wait for it.
    /// </summary>
    public PosActionRepository(CommonLocalizer loc, IPosTerminalService terminalService)
    {
        Loc = loc;
        TerminalService = terminalService;
        // Must run after Loc is assigned, because the defaults read their captions and groups from
        // it.
        LoadDefaultActions();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Returns a task that completes when the payment shortcuts match the terminal setup. Every
    /// call gets the same task unless the previous one faulted or was canceled. For example, if two
    /// screens call this at once, both await one HasPosTerminal query.
    /// </summary>
    public Task InitializeAsync()
    {
        using (_initializationLock.EnterScope())
        {
            // A running or successfully completed task is reused as is, so a completed
            // initialization never repeats. If HasPosTerminal throws, the faulted task makes the
            // next call start a fresh attempt.
            if (_initializationTask is null || _initializationTask.IsFaulted || _initializationTask.IsCanceled)
            {
                // The async method runs synchronously up to its first await, so the call to
                // HasPosTerminal is made while the lock is still held.
                _initializationTask = InitializePaymentShortcutsAsync();
            }
            return _initializationTask;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Sets which payment action needs Ctrl with F10. Both actions keep F10 as their key, and only
    /// the modifiers trade places, so the two bindings never collide.
    /// </summary>
    private async Task InitializePaymentShortcutsAsync()
    {
        // The single external query this class makes; every change below depends on it.
        bool hasTerminal = await TerminalService.HasPosTerminal();
        // With a terminal, cash becomes Ctrl+F10 and card plain F10. Without one, cash is plain
        // F10 and card Ctrl+F10, which is the same layout LoadDefaultActions sets before this
        // runs. The indexer would throw if the id were absent, but LoadDefaultActions always adds
        // both payment ids.
        Actions[PosActionId.PayCash].Shortcut.Modifier = hasTerminal ? ModCode.Ctrl : ModCode.None;
        Actions[PosActionId.PayCard].Shortcut.Modifier = hasTerminal ? ModCode.None : ModCode.Ctrl;
    }

    /// <summary>
    /// Looks up a single action by id.
    /// </summary>
    public IPosAction GetActionById(PosActionId id)
    {
        // The return value of TryGetValue is ignored. For an unknown id, action keeps its default,
        // so the method returns null instead of throwing.
        Actions.TryGetValue(id, out IPosAction action);
        return action;
    }

    /// <summary>
    /// Returns a new list on every call, so callers may add to it or sort it without touching the
    /// table. The PosAction objects in it are still shared.
    /// </summary>
    public List<IPosAction> GetActions()
    {
        return Actions.Values.ToList();
    }

    /// <summary>
    /// Fills the table once from the constructor. Several actions share a key, for example F9 for
    /// Confirm, OpenInvoiceListWithDate and OpenInvoicesGroupByFiscalReceipt, and Enter for
    /// ConfirmEnter and PaymentReport. This method stores them all without checking for overlaps.
    /// </summary>
    private void LoadDefaultActions()
    {
        // Bound to F9 with no modifier. It shares its caption and group with ConfirmEnter, which
        // sits on Enter.
        Actions.Add(PosActionId.Confirm,
           new PosAction
           {
               Id = PosActionId.Confirm,
               Caption = Loc.GetActionCaptionConfirm(),
               Group = Loc.GetActionGroupGlobal(),
               Shortcut = new Shortcut
               {
                   Key = Key.F9
               }
           });

        Actions.Add(PosActionId.ConfirmEnter,
            new PosAction
            {
                Id = PosActionId.ConfirmEnter,
                Caption = Loc.GetActionCaptionConfirm(),
                Group = Loc.GetActionGroupGlobal(),
                Shortcut = new Shortcut
                {
                    Key = Key.Enter
                }
            });

        // Escape with no modifier, in the global group like the two confirm actions above.
        Actions.Add(PosActionId.Cancel,
            new PosAction
            {
                Id = PosActionId.Cancel,
                Caption = Loc.GetActionCaptionCancel(),
                Group = Loc.GetActionGroupGlobal(),
                Shortcut = new Shortcut
                {
                    Key = Key.Escape
                }
            });

        // This entry and the two that follow share the new-invoice caption and the register group.
        // They differ only in their binding: F2, then none, then F7. Only F2 and F7 set Code as
        // well as Key.
        Actions.Add(PosActionId._NewInvoice,
            new PosAction
            {
                Id = PosActionId._NewInvoice,
                Caption = Loc.GetActionCaptionNewInvoice(),
                Group = Loc.GetActionGroupRegister(),
                Shortcut = new Shortcut
                {
                    Code = Code.F2,
                    Key = Key.F2
                }
            });

        // An empty Shortcut means no key is bound, so this action can only be triggered by other
        // means.
        Actions.Add(PosActionId.__NewInvoice,
            new PosAction
            {
                Id = PosActionId.__NewInvoice,
                Caption = Loc.GetActionCaptionNewInvoice(),
                Group = Loc.GetActionGroupRegister(),
                Shortcut = new Shortcut()
            });

        Actions.Add(PosActionId.___NewInvoice,
            new PosAction
            {
                Id = PosActionId.___NewInvoice,
                Caption = Loc.GetActionCaptionNewInvoice(),
                Group = Loc.GetActionGroupRegister(),
                Shortcut = new Shortcut
                {
                    Code = Code.F7,
                    Key = Key.F7
                }
            });

        // Ctrl+Shift+I. The entry below uses the same modifiers with S.
        Actions.Add(PosActionId.Invoice,
            new PosAction
            {
                Id = PosActionId.Invoice,
                Caption = Loc.GetActionCaptionNewInvoice(),
                Group = Loc.GetActionGroupRegister(),
                Shortcut = new Shortcut
                {
                    Key = Key.I,
                    Modifier = ModCode.Ctrl | ModCode.Shift
                }
            });

        Actions.Add(PosActionId.Draft,
            new PosAction
            {
                Id = PosActionId.Draft,
                Caption = Loc.GetActionCaptionNewInvoice(),
                Group = Loc.GetActionGroupRegister(),
                Shortcut = new Shortcut
                {
                    Key = Key.S,
                    Modifier = ModCode.Ctrl | ModCode.Shift
                }
            });

        // Plain F3. Ctrl+F3 goes to GtinItemSearchWindow further down.
        Actions.Add(PosActionId.Exit,
            new PosAction
            {
                Id = PosActionId.Exit,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F3
                }
            });

        // Gets an empty Shortcut, so no key is bound to it.
        Actions.Add(PosActionId.DraftLoad,
            new PosAction
            {
                Id = PosActionId.DraftLoad,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut()
            });

        // Plain F6.
        Actions.Add(PosActionId.CancelFiscal,
            new PosAction
            {
                Id = PosActionId.CancelFiscal,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F6
                }
            });

        // Plain F12.
        Actions.Add(PosActionId.InvoicePDF,
            new PosAction
            {
                Id = PosActionId.InvoicePDF,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F12
                }
            });

        // The Insert key with no modifier.
        Actions.Add(PosActionId.ReceiptOnline,
            new PosAction
            {
                Id = PosActionId.ReceiptOnline,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.Insert   
                }
            });

        // Plain F11. PaymentReportL2 below uses the same key with Shift.
        Actions.Add(PosActionId.SendInvoiceByEmail,
            new PosAction
            {
                Id = PosActionId.SendInvoiceByEmail,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F11
                }
            });


        // This entry and the next get an empty Shortcut, so no key is bound to either of them.
        Actions.Add(PosActionId.ShowInvoiceDetail,
            new PosAction
            {
                Id = PosActionId.ShowInvoiceDetail,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut()
            });

        Actions.Add(PosActionId.OpenInvoiceList,
            new PosAction
            {
                Id = PosActionId.OpenInvoiceList,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut()
            });

        // Another plain F9 binding, the same as Confirm and OpenInvoicesGroupByFiscalReceipt.
        Actions.Add(PosActionId.OpenInvoiceListWithDate,
            new PosAction
            {
                Id = PosActionId.OpenInvoiceListWithDate,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F9
                }
            });

        // Starts with no modifier, and the PayCard entry below starts with Ctrl. This matches the
        // no-terminal layout, so it stays in effect if InitializeAsync is never called or fails.
        Actions.Add(PosActionId.PayCash,
            new PosAction
            {
                Id = PosActionId.PayCash,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F10
                        // Modifier will be set when PosTerminal will be read from db
                }
            });

        // Its Ctrl is overwritten by InitializePaymentShortcutsAsync, which clears it when a
        // terminal exists.
        Actions.Add(PosActionId.PayCard,
            new PosAction
            {
                Id = PosActionId.PayCard,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F10,
                    Modifier = ModCode.Ctrl
                        // Modifier will be set when PosTerminal will be read from db
                }
            });

        // Plain F4.
        Actions.Add(PosActionId.SelectWhPriceType,
            new PosAction
            {
                Id = PosActionId.SelectWhPriceType,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F4
                }
            });

        // Gets an empty Shortcut, so no key is bound to it.
        Actions.Add(PosActionId.SearchCustomerWindow,
            new PosAction
            {
                Id = PosActionId.SearchCustomerWindow,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut()
            });

        // This entry and the next two use Ctrl with F1, F2 and F3. They are set apart by Ctrl from
        // the plain F2 new-invoice binding and the plain F3 Exit binding.
        Actions.Add(PosActionId.SelectItemLocation,
            new PosAction
            {
                Id = PosActionId.SelectItemLocation,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F1,
                    Modifier = ModCode.Ctrl
                }
            });

        Actions.Add(PosActionId.IdItemSearchWindow,
            new PosAction
            {
                Id = PosActionId.IdItemSearchWindow,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F2,
                    Modifier = ModCode.Ctrl
                }
            });

        Actions.Add(PosActionId.GtinItemSearchWindow,
            new PosAction
            {
                Id = PosActionId.GtinItemSearchWindow,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F3,
                    Modifier = ModCode.Ctrl
                }
            });

        // The third plain F9 binding in the table.
        Actions.Add(PosActionId.OpenInvoicesGroupByFiscalReceipt,
            new PosAction
            {
                Id = PosActionId.OpenInvoicesGroupByFiscalReceipt,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F9
                }
            });

        // Plain Enter, the same binding as ConfirmEnter.
        Actions.Add(PosActionId.PaymentReport,
            new PosAction
            {
                Id = PosActionId.PaymentReport,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.Enter
                }
            });

        // Shift+F11. It is distinguished from SendInvoiceByEmail on plain F11 only by the
        // modifier.
        Actions.Add(PosActionId.PaymentReportL2,
            new PosAction
            {
                Id = PosActionId.PaymentReportL2,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F11,
                    Modifier = ModCode.Shift
                }
            });

        // Its main Shortcut is empty, and its bindings live in ShortcutList instead. That list
        // holds 63 entries: one Shift entry, 26 letters with Shift, the same 26 letters without a
        // modifier, and Num0 to Num9. Letters are given as Code values and digits as Key values.
        Actions.Add(PosActionId.ShortcutList,
            new PosAction
            {
                Id = PosActionId.ShortcutList,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut(),
                ShortcutList = new List<Shortcut>
                {
                    new Shortcut
                    {
                        // The first entry names the Shift key itself, with the Shift modifier set.
                        Key = Key.Shift,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.A,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.B,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.C,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.D,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.E,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.F,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.G,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.H,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.I,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.J,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.K,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.L,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.M,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.N,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.O,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.P,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.R,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.S,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.T,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.U,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.V,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.Z,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.W,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.X,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.Y,
                        Modifier = ModCode.Shift
                    },
                    new Shortcut
                    {
                        Code = Code.Q,
                        Modifier = ModCode.Shift
                    },

                    new Shortcut
                    {
                        Code = Code.A
                    },
                    new Shortcut
                    {
                        Code = Code.B
                    },
                    new Shortcut
                    {
                        Code = Code.C
                    },
                    new Shortcut
                    {
                        Code = Code.D
                    },
                    new Shortcut
                    {
                        Code = Code.E
                    },
                    new Shortcut
                    {
                        Code = Code.F
                    },
                    new Shortcut
                    {
                        Code = Code.G
                    },
                    new Shortcut
                    {
                        Code = Code.H
                    },
                    new Shortcut
                    {
                        Code = Code.I
                    },
                    new Shortcut
                    {
                        Code = Code.J
                    },
                    new Shortcut
                    {
                        Code = Code.K
                    },
                    new Shortcut
                    {
                        Code = Code.L
                    },
                    new Shortcut
                    {
                        Code = Code.M
                    },
                    new Shortcut
                    {
                        Code = Code.N
                    },
                    new Shortcut
                    {
                        Code = Code.O
                    },
                    new Shortcut
                    {
                        Code = Code.P
                    },
                    new Shortcut
                    {
                        Code = Code.R
                    },
                    new Shortcut
                    {
                        Code = Code.S
                    },
                    new Shortcut
                    {
                        Code = Code.T
                    },
                    new Shortcut
                    {
                        Code = Code.U
                    },
                    new Shortcut
                    {
                        Code = Code.V
                    },
                    new Shortcut
                    {
                        Code = Code.Z
                    },
                    new Shortcut
                    {
                        Code = Code.W
                    },
                    new Shortcut
                    {
                        Code = Code.X
                    },
                    new Shortcut
                    {
                        Code = Code.Y
                    },
                    new Shortcut
                    {
                        Code = Code.Q
                    },

                    new Shortcut
                    {
                        Key = Key.Num0
                    },
                    new Shortcut
                    {
                        Key = Key.Num1
                    },
                    new Shortcut
                    {
                        Key = Key.Num2
                    },
                    new Shortcut
                    {
                        Key = Key.Num3
                    },
                    new Shortcut
                    {
                        Key = Key.Num4
                    },
                    new Shortcut
                    {
                        Key = Key.Num5
                    },
                    new Shortcut
                    {
                        Key = Key.Num6
                    },
                    new Shortcut
                    {
                        Key = Key.Num7
                    },
                    new Shortcut
                    {
                        Key = Key.Num8
                    },
                    new Shortcut
                    {
                        Key = Key.Num9
                    }
                }
            });

        // Plain F8, a different binding from the Ctrl+F2 one that IdItemSearchWindow uses.
        Actions.Add(PosActionId.IdItemSearchWindowMNU,
            new PosAction
            {
                Id = PosActionId.IdItemSearchWindowMNU,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Key.F8
                }
            });

        // The register's actions (RegisterActionContainer) that the entries above do not cover get an
        // entry with no key bound, as __NewInvoice has.
        foreach (var id in new[] { PosActionId.NewInvoice, PosActionId.FinishInvoice, PosActionId.DiscardInvoice, PosActionId.FocusItemSearch,
            PosActionId.FocusLegalPerson, PosActionId.OpenDiscountDialog, PosActionId.RemoveLastItem, PosActionId.SetLastItemDiscount,
            PosActionId.EditItemData, PosActionId.OpenRegister, PosActionId.PayPOS, PosActionId.AdminAccess, PosActionId.Fullscreen,
            PosActionId.TechnicalCorrection, PosActionId.ChangeDocument, PosActionId.ViewEdit, PosActionId.ItemSetQuantity })
        {
            // TryAdd rather than Add: if any id in the array was already added above, the earlier
            // entry with its binding is kept and nothing throws. Each new entry gets the register
            // group and an empty Shortcut.
            Actions.TryAdd(id, new PosAction { Id = id, Caption = "", Group = Loc.GetActionGroupRegister(), Shortcut = new Shortcut() });
        }
    }

    #endregion
}

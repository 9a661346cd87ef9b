using GeneratedLocalization.miteRen.Common.Localization;

using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Services.PosTerminal;

namespace miteRen.Presentation.Client.Services.Actions;

/// <summary>
/// Holds one action per PosActionId and its keyboard shortcut. The table is filled once, in the
/// constructor. After that, only the Modifier of the cash and card payment shortcuts changes, and
/// only through InitializeAsync.
/// </summary>
public class PosActionRepository : IActionRepository
{
    #region Dependency injection

    private readonly IPosTerminalService TerminalService;

    #endregion

    #region Shared variables

    /// <summary>
    /// Holds the one initialization run that all callers share. It is only read or replaced while
    /// _initializationLock is held.
    /// </summary>
    private Task _initializationTask;

    #endregion

    #region Properties

    private CommonLocalizer Loc { get; set; }
    /// <summary>
    /// Guards the check-and-replace of _initializationTask. Without it, two callers arriving
    /// together could each start a separate terminal lookup.
    /// </summary>
    private readonly Lock _initializationLock = new Lock();
    private Dictionary<PosActionId, IPosAction> Actions { get; set; } = new Dictionary<PosActionId, IPosAction>();

    #endregion

    #region Constructors

    /// <summary>
    /// Loc is assigned before LoadDefaultActions runs because the loader reads captions and groups
    /// from it. Moving LoadDefaultActions above that assignment would fail on the first caption
    /// lookup.
    /// </summary>
    public PosActionRepository(CommonLocalizer loc, IPosTerminalService terminalService)
    {
        Loc = loc;
        TerminalService = terminalService;
        // The table is complete as soon as the object exists, so GetActionById and GetActions work
        // before InitializeAsync has been called. Until then, cash and card keep their default
        // modifiers: cash on plain F10 and card on Ctrl+F10.
        LoadDefaultActions();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Starts the payment shortcut setup at most once per success and hands the same task to every
    /// caller. A run that is still going, or one that has finished successfully, is returned as is.
    /// A faulted or canceled run is replaced by a fresh one on the next call, so a failed terminal
    /// lookup can be retried.
    /// </summary>
    public Task InitializeAsync()
    {
        using (_initializationLock.EnterScope())
        {
            // A null task means setup was never started. A faulted or canceled task means the last
            // run did not finish, so a new one is needed.
            if (_initializationTask is null || _initializationTask.IsFaulted || _initializationTask.IsCanceled)
            {
                // This call runs synchronously up to its first await while the lock is held. The
                // lock is released before the terminal lookup completes, so callers wait on the
                // returned task rather than on the lock.
                _initializationTask = InitializePaymentShortcutsAsync();
            }
            // Callers get the shared task itself. Awaiting it rethrows the failure of that run,
            // and the next call after a failure starts again.
            return _initializationTask;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Gives the bare F10 key to whichever payment method the till has hardware for. Examples: with
    /// a terminal, card is F10 and cash is Ctrl+F10. Without one, cash is F10 and card is Ctrl+F10.
    /// </summary>
    private async Task InitializePaymentShortcutsAsync()
    {
        // This await is the only step that can fail. If it throws, neither modifier is changed and
        // the task faults, so InitializeAsync will start a new run next time.
        bool hasTerminal = await TerminalService.HasPosTerminal();
        // This mutates the Shortcut objects already stored in the table. Anyone holding these
        // IPosAction instances from an earlier GetActions or GetActionById call sees the new
        // modifier without fetching again. The indexer assumes both entries exist, which
        // LoadDefaultActions guarantees.
        Actions[PosActionId.AmountCash].Shortcut.Modifier = hasTerminal ? Shortcut.ModCode.ctrl : Shortcut.ModCode.none;
        Actions[PosActionId.AmountCard].Shortcut.Modifier = hasTerminal ? Shortcut.ModCode.none : Shortcut.ModCode.ctrl;
    }

    /// <summary>
    /// Returns null for an id that has no entry, so callers must handle a missing action.
    /// </summary>
    public IPosAction GetActionById(PosActionId id)
    {
        // TryGetValue leaves action as null when the id is absent, and that null is what gets
        // returned.
        Actions.TryGetValue(id, out IPosAction action);
        return action;
    }

    /// <summary>
    /// Returns a new list on each call. The list holds the same action instances as the table, so
    /// changes made to them are shared.
    /// </summary>
    public List<IPosAction> GetActions()
    {
        // Adding to or removing from the returned list does not change the table. Editing an
        // action inside it does.
        return Actions.Values.ToList();
    }

    /// <summary>
    /// Builds the fixed action table. Dictionary.Add throws on a repeated id, so each PosActionId
    /// may appear only once here. Several different ids share the same key, for example F9 and
    /// Enter.
    /// </summary>
    private void LoadDefaultActions()
    {
        // A shortcut with only Key set has no modifier and no Code.
        Actions.Add(PosActionId.Confirm,
           new PosAction
           {
               Id = PosActionId.Confirm,
               Caption = Loc.GetActionCaptionConfirm(),
               Group = Loc.GetActionGroupGlobal(),
               Shortcut = new Shortcut
               {
                   Key = Shortcut.Key.F9
               }
           });

        Actions.Add(PosActionId.ConfirmAdditional,
            new PosAction
            {
                Id = PosActionId.ConfirmAdditional,
                Caption = Loc.GetActionCaptionConfirm(),
                Group = Loc.GetActionGroupGlobal(),
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.Enter
                }
            });

        Actions.Add(PosActionId.Cancel,
            new PosAction
            {
                Id = PosActionId.Cancel,
                Caption = Loc.GetActionCaptionCancel(),
                Group = Loc.GetActionGroupGlobal(),
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.Escape
                }
            });

        // This entry sets both Code and Key for the same key. Code names the physical key
        // position, and Key names the key value the keyboard reports.
        Actions.Add(PosActionId._NewInvoice,
            new PosAction
            {
                Id = PosActionId._NewInvoice,
                Caption = Loc.GetActionCaptionNewInvoice(),
                Group = Loc.GetActionGroupRegister(),
                Shortcut = new Shortcut
                {
                    Code = Shortcut.Code.F2,
                    Key = Shortcut.Key.F2
                }
            });

        // A Shortcut with nothing set gives this action an entry with no key bound. The same holds
        // for the other entries built with new Shortcut().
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
                    Code = Shortcut.Code.F7,
                    Key = Shortcut.Key.F7
                }
            });

        // ModCode values combine as flags, so this shortcut needs both Ctrl and Shift held with I.
        Actions.Add(PosActionId.Invoice,
            new PosAction
            {
                Id = PosActionId.Invoice,
                Caption = Loc.GetActionCaptionNewInvoice(),
                Group = Loc.GetActionGroupRegister(),
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.I,
                    Modifier = Shortcut.ModCode.ctrl | Shortcut.ModCode.shift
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
                    Key = Shortcut.Key.S,
                    Modifier = Shortcut.ModCode.ctrl | Shortcut.ModCode.shift
                }
            });

        Actions.Add(PosActionId.Exit,
            new PosAction
            {
                Id = PosActionId.Exit,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F3
                }
            });

        Actions.Add(PosActionId.DraftLoad,
            new PosAction
            {
                Id = PosActionId.DraftLoad,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut()
            });

        Actions.Add(PosActionId.CancelFiscal,
            new PosAction
            {
                Id = PosActionId.CancelFiscal,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F6
                }
            });

        Actions.Add(PosActionId.InvoicePDF,
            new PosAction
            {
                Id = PosActionId.InvoicePDF,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F12
                }
            });

        Actions.Add(PosActionId.ReceiptOnline,
            new PosAction
            {
                Id = PosActionId.ReceiptOnline,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.Insert   
                }
            });

        Actions.Add(PosActionId.SendInvoiceByEmail,
            new PosAction
            {
                Id = PosActionId.SendInvoiceByEmail,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F11
                }
            });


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

        Actions.Add(PosActionId.OpenInvoiceListWithDate,
            new PosAction
            {
                Id = PosActionId.OpenInvoiceListWithDate,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F9
                }
            });

        // No Modifier is set here, so cash starts on plain F10. That matches the no-terminal
        // layout until InitializePaymentShortcutsAsync has run.
        Actions.Add(PosActionId.AmountCash,
            new PosAction
            {
                Id = PosActionId.AmountCash,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F10
                        // Modifier will be set when PosTerminal will be read from db
                }
            });

        // Ctrl is set here so that card and cash do not share the same F10 combination before the
        // terminal check completes. InitializePaymentShortcutsAsync may later overwrite it.
        Actions.Add(PosActionId.AmountCard,
            new PosAction
            {
                Id = PosActionId.AmountCard,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F10,
                    Modifier = Shortcut.ModCode.ctrl
                        // Modifier will be set when PosTerminal will be read from db
                }
            });

        Actions.Add(PosActionId.SelectWhPriceType,
            new PosAction
            {
                Id = PosActionId.SelectWhPriceType,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F4
                }
            });

        Actions.Add(PosActionId.SearchCustomerWindow,
            new PosAction
            {
                Id = PosActionId.SearchCustomerWindow,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut()
            });

        Actions.Add(PosActionId.SelectItemLocation,
            new PosAction
            {
                Id = PosActionId.SelectItemLocation,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F1,
                    Modifier = Shortcut.ModCode.ctrl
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
                    Key = Shortcut.Key.F2,
                    Modifier = Shortcut.ModCode.ctrl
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
                    Key = Shortcut.Key.F3,
                    Modifier = Shortcut.ModCode.ctrl
                }
            });

        Actions.Add(PosActionId.OpenInvoicesGroupByFiscalReceipt,
            new PosAction
            {
                Id = PosActionId.OpenInvoicesGroupByFiscalReceipt,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F9
                }
            });

        Actions.Add(PosActionId.PaymentReport,
            new PosAction
            {
                Id = PosActionId.PaymentReport,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.Enter
                }
            });

        // Shift with F11 keeps this shortcut apart from the plain F11 used by SendInvoiceByEmail.
        Actions.Add(PosActionId.PaymentReportL2,
            new PosAction
            {
                Id = PosActionId.PaymentReportL2,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F11,
                    Modifier = Shortcut.ModCode.shift
                }
            });

        // This action has no single shortcut and instead answers to the whole ShortcutList. The
        // list holds the Shift key itself, each letter by Code both with and without Shift, and
        // the digits 0 to 9 by Key. Every typed letter or digit therefore reaches this action.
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
                        // This matches pressing the Shift key on its own. Holding Shift reports
                        // the shift modifier, so both are set.
                        Key = Shortcut.Key.Shift,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.A,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.B,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.C,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.D,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.E,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.F,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.G,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.H,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.I,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.J,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.K,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.L,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.M,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.N,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.O,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.P,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.R,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.S,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.T,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.U,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.V,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.Z,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.W,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.X,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.Y,
                        Modifier = Shortcut.ModCode.shift
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.Q,
                        Modifier = Shortcut.ModCode.shift
                    },

                    new Shortcut
                    {
                        Code = Shortcut.Code.A
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.B
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.C
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.D
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.E
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.F
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.G
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.H
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.I
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.J
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.K
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.L
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.M
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.N
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.O
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.P
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.R
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.S
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.T
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.U
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.V
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.Z
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.W
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.X
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.Y
                    },
                    new Shortcut
                    {
                        Code = Shortcut.Code.Q
                    },

                    new Shortcut
                    {
                        Key = Shortcut.Key.Num0
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num1
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num2
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num3
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num4
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num5
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num6
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num7
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num8
                    },
                    new Shortcut
                    {
                        Key = Shortcut.Key.Num9
                    }
                }
            });

        // F8 is used only by this entry.
        Actions.Add(PosActionId.IdItemSearchWindowMNU,
            new PosAction
            {
                Id = PosActionId.IdItemSearchWindowMNU,
                Caption = "",
                Group = "",
                Shortcut = new Shortcut
                {
                    Key = Shortcut.Key.F8
                }
            });
    }

    #endregion
}

/*
 * Turns keystrokes on the invoice and delivery note screens into either a quantity entry or a
 * scanned code lookup. The sequence overload of OnBeforeExecute walks the captured shortcuts and
 * builds a ScannerResult, with quantity digits in Value and Enter-terminated codes in EANValue.
 * The sequence OnExecute then passes that result to the view model's ExecuteScannerQuery. The
 * single-key path instead opens a quantity dialog for the first document item, seeded with the
 * typed key. The processing flag blocks overlapping runs until either Execute overload clears it.
 */
using AutoMapper;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models;
using miteRen.Common.Models.Actions;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Core.Application.Client.Common;


namespace miteRen.Presentation.Client.Model.Actions
{
    public class ItemSetQuantityAction : PosAction<ScannerResult>
    {
        private readonly ILogger LoggerService;
        private readonly IMapper Mapper;

        public ItemSetQuantityAction(IPosAction action, ILogger logger, IMapper mapper) : base(action)
        {
            LoggerService = logger;
            Mapper = mapper;
        }

        /// <summary>
        /// True while an accepted sequence is being handled. OnBeforeExecute sets it, and only the
        /// Execute overloads clear it, including when validation fails after it was set.
        /// </summary>
        private bool processing = false;

        /// <summary>
        /// Characters allowed in a typed quantity: the ten digits and both decimal separators.
        /// </summary>
        private readonly List<string> Accepted = new()
        {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            ",",
            "." 
        };

        /// <summary>
        /// Characters allowed in a scanned code. Items are matched after upper-casing, so lowercase
        /// letters also pass. The Enter item only reaches the Enter check below if its upper-cased
        /// output is in this list, which is what the ENTER entry covers.
        /// </summary>
        private readonly List<string> EANAccepted = new()
        {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            ".",
            "-",
            " ",
            "_",
            "A",
            "B",
            "C",
            "D",
            "E",
            "F",
            "G",
            "H",
            "I",
            "J",
            "K",
            "L",
            "M",
            "N",
            "O",
            "P",
            "Q",
            "R",
            "S",
            "T",
            "U",
            "V",
            "W",
            "X",
            "Y",
            "Z",
            "ENTER"
        };

        /// <summary>
        /// Resets processing after every run, accepted or not. The OnExecute overrides catch their
        /// own exceptions, so the reset is reached once validation has returned.
        /// </summary>
        public override async Task<bool> Execute(object? context, List<Common.Models.Actions.Shortcut> shortcuts)
        {
            var res = await OnBeforeExecute(context, shortcuts);
            if (res.IsValid)
            {
                await OnExecute(context, shortcuts, res);
            }

            processing = false;

            return res.IsValid;
        }

        public override async Task<bool> Execute(object? context)
        {
            var res = await OnBeforeExecute(context);
            if (res)
            {

                await OnExecute(context);
            }

            processing = false;

            return res;
        }

        /// <summary>
        /// For either register screen, fails while a sequence is processing, when the key value is
        /// null or is not a digit, comma or period, or when IsTextboxFocused reports false. Any
        /// other context type passes.
        /// </summary>
        public override async Task<bool> OnBeforeExecute(object? context)
        {

            if (context is RegisterInvoiceViewModel model)
            {
                if (processing || !Accepted.Contains(ShortcutKeyValue ?? string.Empty))
                {
                    return await Task.FromResult(false);
                }

                var focused = await model.IsTextboxFocused();
                if (!focused)
                {
                    return await Task.FromResult(false);
                }
            }
            else if (context is RegisterDeliveryNoteViewModel dn)
            {
                if (processing || !Accepted.Contains(ShortcutKeyValue ?? string.Empty))
                {
                    return await Task.FromResult(false);
                }

                var focused = await dn.IsTextboxFocused();

                if (!focused)
                {
                    return await Task.FromResult(false);
                }
            }

            return true;
        }

        /// <summary>
        /// Rejects the sequence, leaving processing unchanged, when a dialog is open, the register
        /// is in Logout, a sequence is already processing, or IsTextboxFocused reports false. Each
        /// rejection is logged.
        /// </summary>
        public override async Task<PosActionResult<ScannerResult>> OnBeforeExecute(object? context, List<Common.Models.Actions.Shortcut> shortcuts)
        {

            ScannerResult result = new();
            bool afterItemAddedState = false;
            bool isTextBoxFocused = false;

            if (context is RegisterInvoiceViewModel model)
            {
                afterItemAddedState = model.AfterItemAddedState;
                isTextBoxFocused = await model.IsTextboxFocused();

                if (await model.HasDialogOpen())
                {
                    LoggerService.AddToLog("EAN scan", "Ignore due to dialog being open", LogType.Info);
                    return new(false, result);
                }
            }
            else if (context is RegisterDeliveryNoteViewModel dn)
            {
                afterItemAddedState = dn.AfterItemAddedState;
                isTextBoxFocused = await dn.IsTextboxFocused();

                if (await dn.HasDialogOpen())
                {
                    LoggerService.AddToLog("EAN scan", "Ignore due to dialog being open", LogType.Info);
                    return new(false, result);
                }
            }

            result.IsScanner = true;

            if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.Logout)
            {
                LoggerService.AddToLog("EAN scan", "Ignore due to being in logout state", LogType.Info);
                return new(false, result);
            }

            if (processing)
            {
                LoggerService.AddToLog("EAN scan", "Ignore due to processing in progress", LogType.Info);
                return new(false, result);
            }

            if (!result.IsScanner && !afterItemAddedState)
            {
                LoggerService.AddToLog("EAN scan", "Ignore due to after item added state", LogType.Info);
                return new(false, result);
            }

            if (!isTextBoxFocused)
            {
                LoggerService.AddToLog("EAN scan", "Ignore due to textbox focused", LogType.Info);
                return new(false, result); //ignore
            }

            // From here on processing stays true even if the sequence is rejected below, until the
            // calling Execute resets it.
            processing = true;
            

            bool allowEan = result.IsScanner;
            foreach (var item in shortcuts)
            {
                // Quantity keys count only right after an item was added and when the whole
                // sequence has fewer than five shortcuts, so sequences of five or more keys never
                // build a quantity. Any other key clears Value and ends the after-item-added state
                // on the view model.
                if (afterItemAddedState && Accepted.Contains(item.OutputValue) && shortcuts.Count < 5)
                {

                    if (item.OutputValue == "," || item.OutputValue == ".")
                    {
                        // Both separators become a comma in Value and discard the code collected
                        // so far. Only a typed comma also stops code collection for the rest of
                        // the sequence.
                        result.Value += ",";
                        result.EANValue = "";

                        if (item.OutputValue == ",")
                        {
                            allowEan = false;
                        }
                    }
                    else
                    {
                        result.Value += item.OutputValue;
                    }
                    
                }
                else
                {
                    result.Value = "";
                    ResetAfterItemAddedState(context);
                }


                // Code characters are collected only when the sequence ends with Enter. At the
                // Enter item the method returns at once if at least five characters were
                // collected; Enter is not in Accepted, so Value has just been cleared and only
                // EANValue is reported. For example, 4 0 0 1 2 3 Enter gives EANValue 400123.
                // Shorter codes stop the loop.
                if (allowEan && EANAccepted.Contains(item.OutputValue.ToUpper()))
                {
                    if (KeyName(shortcuts.Last().Key) == (string)Toolbelt.Blazor.HotKeys2.Key.Enter)
                    {
                        if (KeyName(item.Key) == (string)Toolbelt.Blazor.HotKeys2.Key.Enter)
                        {
                            //ENTER code
                            if (result.EANValue.Length >= 5)
                            {
                                ResetAfterItemAddedState(context);
                                LoggerService.AddToLog("EAN scan", $"\"{result.EANValue}\"", LogType.Info);
                                return await Task.FromResult(new PosActionResult<ScannerResult>(true, result));
                            } else
                            {
                                LoggerService.AddToLog("EAN scan", $"Not long enough for EAN", LogType.Info);
                                break;
                            }
                        }

                        result.EANValue += item.OutputValue.ToUpper();
                    }
                }

            }

            // With no quantity text, the result is rejected only when no code was collected
            // either. Quantity text longer than three characters with no comma, such as 1234, is
            // rejected unless a code was collected.
            if (string.IsNullOrEmpty(result.Value))
            {
                if (string.IsNullOrEmpty(result.EANValue)) { 
                    LoggerService.AddToLog("EAN scan", $"Value not recognized: \"{result.Value}\"/\"{result.EANValue}\"", LogType.Info);
                    return new(false, result);
                }
            }
            else if (!decimal.TryParse(result.Value, out decimal output) && output != 0 || (result.Value.Length > 3 && !result.Value.Contains(",")))
            {

                if (string.IsNullOrEmpty(result.EANValue))
                {
                    LoggerService.AddToLog("EAN scan", $"Value not recognized: \"{result.Value}\"/\"{result.EANValue}\"", LogType.Info);
                    return new(false, result);
                }
            }

            LoggerService.AddToLog("EAN scan", $"Not EAN code: \"{result.Value}\"/\"{result.EANValue}\"", LogType.Info);
            // A short code with no quantity text is passed on as Value. For 1 2 3 Enter without a
            // prior item, the loop stops at Enter with EANValue 123, and the result becomes Value
            // 123 with an empty EANValue.
            if (string.IsNullOrEmpty(result.Value))
            {
                result.Value = result.EANValue;
                result.EANValue = string.Empty;
            }


            return new(true, result);
        }

        /// <summary>
        /// Converts a hotkey to its string name so it can be compared with the Enter key's name;
        /// returns null when no key is set.
        /// </summary>
        private static string? KeyName(Key? key)
        {
            return key.HasValue ? (string)key.Value : null;
        }

        /// <summary>
        /// Clears the after-item-added flag on whichever register view model is the context; other
        /// contexts are left alone.
        /// </summary>
        private static void ResetAfterItemAddedState(object? context)
        {
            if (context is RegisterInvoiceViewModel model)
            {
                model.AfterItemAddedState = false;
            }
            else if (context is RegisterDeliveryNoteViewModel dn)
            {
                dn.AfterItemAddedState = false;
            }
        }

        /// <summary>
        /// Opens the quantity dialog for the first document item with step 0.1, the configured
        /// quantity decimals (2 when unset) and the typed key as starting text. Nothing happens
        /// when there is no item or the state is PaymentCustomized. The after-item-added flag is
        /// cleared whether or not the dialog was confirmed.
        /// </summary>
        public override async Task OnExecute(object? context)
        {

            try
            {
                if (context is RegisterInvoiceViewModel model)
                {
                    if (model != null)
                    {
                        RegisterInvoiceItem? line = model.GetFirstDocumentItem();

                        if (line != null && RegisterStateViewModel.RegisterState != RegisterInvoiceState.PaymentCustomized)
                        {
                            decimal step = 0.1m;

                            (bool reuslt, decimal? quantity) = await model.PosDialogService.GetQuantityDialog(line.Name, step, model.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2,  ShortcutKeyValue ?? "", false);

                            if (reuslt)
                            {
                                // A confirmed dialog with a null quantity sets 0. A 50 ms pause
                                // comes before the delayed items-changed handling is triggered.
                                await model.SetQuantity(line, quantity.GetValueOrDefault(), true);
                                await Task.Delay(50);
                                await model.OnInvoiceItemsChangedDelayed();
                            }

                            model.AfterItemAddedState = false;
                        }
                    }
                }
                else if (context is RegisterDeliveryNoteViewModel dn)
                {
                    if (dn != null)
                    {
                        RegisterDeliveryNoteItem? line = dn.GetFirstDocumentItem();

                        if (line != null && RegisterStateViewModel.RegisterState != RegisterInvoiceState.PaymentCustomized)
                        {
                            decimal step = 0.1m;

                            (bool reuslt, decimal? quantity) = await dn.PosDialogService.GetQuantityDialog(line.Name, step, dn.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2,  ShortcutKeyValue ?? "", false);

                            if (reuslt)
                            {
                                await dn.SetQuantity(line, quantity.GetValueOrDefault(), true);
                                await Task.Delay(50);
                                await dn.OnDocumentItemsChangedDelayed();
                            }

                            dn.AfterItemAddedState = false;
                        }
                    }
                }
            } catch
            {

            }
        }

        /// <summary>
        /// Passes the built result and the shortcut's key value to the screen's
        /// ExecuteScannerQuery. A null result does nothing, and exceptions are dropped.
        /// </summary>
        public override async Task OnExecute(object? context, List<Common.Models.Actions.Shortcut> shortcuts, PosActionResult<ScannerResult> posResult)
        {

            try
            {
                ScannerResult? searchResult = posResult.Value;

                if (searchResult != null)
                {
                    LoggerService.AddToLog("EAN scan", "Searching " + searchResult.EANValue + "/" + searchResult.Value, LogType.Info);
                    LoggerService.AddToLog("EAN scan", $"Is scanner: {searchResult.IsScanner}", LogType.Info);

                    if (context is RegisterInvoiceViewModel model)
                    {
                        await model.ExecuteScannerQuery(searchResult, ShortcutKeyValue ?? string.Empty);

                    }
                    else if (context is RegisterDeliveryNoteViewModel dn)
                    {
                        await dn.ExecuteScannerQuery(searchResult, ShortcutKeyValue ?? string.Empty);
                    }
                }
            } catch
            {

            }
        }
    }
}

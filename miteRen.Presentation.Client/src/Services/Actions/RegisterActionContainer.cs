/*
 * Builds the set of point-of-sale actions that the register screen pins to its UI and runs from
 * keyboard shortcuts. The constructor stores the repositories, logger and mapper, then fills the
 * list through OnCreateActions, where each AddAction call looks up an action definition by
 * PosActionId and creates the given action type around it by reflection. Most actions take only
 * that definition; the item-quantity action also receives the logger and mapper and is typed over
 * ScannerResult. After any shortcut runs, the register view model's after-item-added flag is
 * cleared.
 */
using AutoMapper;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Common.Services.Actions;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Actions;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Services.Actions
{
    /// <summary>
    /// Represents the container for register actions which will be pinned to UI.
    /// </summary>
    public class RegisterActionContainer : ActionContainerBase
    {
        /// <summary>
        /// Gets action repository.
        /// </summary>
        private readonly PosActionRepository PosActionRepository;

        /// <summary>
        /// Fallback source of action definitions when the POS repository has none for an id.
        /// </summary>
        private readonly CommonActionRepository CommonActionRepository;

        /// <summary>
        /// Kept only to be handed to actions that take a logger, such as the item-quantity action;
        /// the mapper below is used the same way.
        /// </summary>
        private readonly ILogger LoggerService;
        private readonly IMapper Mapper;

        /// <summary>
        /// Represents the constructor of the container which gets called from injector.
        /// </summary>
        /// <param name="posActionRepository">Action repository.</param>
        /// <param name="commonActionRepository">Common action repository.</param>
        /// <param name="logger">Logger service.</param>
        /// <param name="mapper">Object mapper.</param>
        public RegisterActionContainer(
            PosActionRepository posActionRepository,
            CommonActionRepository commonActionRepository,
            ILogger logger,
            IMapper mapper)
        {
            CommonActionRepository = commonActionRepository;

            PosActionRepository = posActionRepository;

            LoggerService = logger;
            Mapper = mapper;
            // Must run after the fields above are set, since every AddAction overload reads the
            // repositories and the quantity action needs LoggerService and Mapper.
            OnCreateActions();
        }

        /// <summary>
        /// Performs actions to create action container.
        /// </summary>
        protected override void OnCreateActions()
        {
            // The order of these calls sets the order of Actions; each type needs a public
            // constructor taking one action definition, or Activator.CreateInstance throws.
            AddAction(typeof(NewInvoiceAction), PosActionId.NewInvoice);
            AddAction(typeof(FinishDocumentAction), PosActionId.FinishInvoice);
            AddAction(typeof(DiscardDocumentAction), PosActionId.DiscardInvoice);
            AddAction(typeof(FocusSearchAction), PosActionId.FocusItemSearch);
            AddAction(typeof(FocusLegalPersonAction), PosActionId.FocusLegalPerson);
            AddAction(typeof(OpenDiscountDialogAction), PosActionId.OpenDiscountDialog);
            AddAction(typeof(RemoveLastItemAction), PosActionId.RemoveLastItem);
            AddAction(typeof(SetLastItemDiscountAction), PosActionId.SetLastItemDiscount);
            AddAction(typeof(EditItemDataAction), PosActionId.EditItemData);
            AddAction(typeof(PayCashAction), PosActionId.PayCash);
            AddAction(typeof(PayCardAction), PosActionId.PayCard);
            AddAction(typeof(PayPOSAction), PosActionId.PayPOS);
            AddAction(typeof(OpenRegisterAction), PosActionId.OpenRegister);
            AddAction(typeof(ConfirmAction), PosActionId.Confirm);
            AddAction(typeof(AdminAccessAction), PosActionId.AdminAccess);
            AddAction(typeof(ViewEditAction), PosActionId.ViewEdit);
            AddAction(typeof(TechnicalCorrectionAction), PosActionId.TechnicalCorrection);
            AddAction(typeof(FullscreenAction), PosActionId.Fullscreen);
            AddAction(typeof(ChangeDocumentAction), PosActionId.ChangeDocument);
            // Built with (definition, logger, mapper) from the POS repository only; the as cast
            // means an instance not implementing IPosAction<ScannerResult> is silently left out.
            AddAction<ScannerResult>(typeof(ItemSetQuantityAction), PosActionId.ItemSetQuantity, LoggerService, Mapper);
        }

        /// <summary>
        /// Id and name return the same fixed string.
        /// </summary>
        protected override string OnGetId()
        {
            return "RegisterActionContainer";
        }

        protected override string OnGetName()
        {
            return "RegisterActionContainer";
        }

        public override async Task ExecuteByShortcut(Shortcut shortcut)
        {
            await base.ExecuteByShortcut(shortcut);

            // Runs after the base has executed the matched action, so the reset overrides whatever
            // that action set; other context types are left unchanged.
            var registerVm = Context as RegisterInvoiceViewModel;
            if (registerVm != null)
            {
                registerVm.AfterItemAddedState = false;
            }
        }

        /// <summary>
        /// Adds an action to container.
        /// </summary>
        /// <param name="type">Type of an action.</param>
        /// <param name="Id">Id of the action.</param>
        private void AddAction(Type type, PosActionId Id)
        {
            IPosAction action = null;

            // Prefers the POS repository: an id found there never reaches the common repository,
            // so a definition present in both comes from POS.
            if (this.PosActionRepository.GetActionById(Id) is not null)
            {
                action = (IPosAction)Activator.CreateInstance(type, this.PosActionRepository.GetActionById(Id));
            }
            else
            {
                action = (IPosAction)Activator.CreateInstance(type, CommonActionRepository.GetActionById(Id));
            }

            if (action != null)
            {
                this.Actions.Add(action);
            }
        }

        /// <summary>
        /// Adds an action to container.
        /// </summary>
        /// <param name="type">Type of an action.</param>
        /// <param name="Id">Id of the action.</param>
        private void AddAction(Type type, PosActionId Id, ILogger logger)
        {
            // Unlike the two-argument overload, this one and the generic ones below read only the
            // POS repository, with no fallback to common definitions; the constructor must accept
            // (definition, logger).
            IPosAction action = (IPosAction)Activator.CreateInstance(type, this.PosActionRepository.GetActionById(Id), logger);

            if (action != null)
            {
                this.Actions.Add(action);
            }
        }

        /// <summary>
        /// Adds an action to container.
        /// </summary>
        /// <param name="type">Type of an action.</param>
        /// <param name="Id">Id of the action.</param>
        private void AddAction<T>(Type type, PosActionId Id, ILogger logger)
        {
            // Uses an as cast, so a created object that is not IPosAction<T> is dropped rather
            // than throwing.
            IPosAction<T> action = Activator.CreateInstance(type, this.PosActionRepository.GetActionById(Id), logger) as IPosAction<T>;

            if (action != null)
            {
                this.Actions.Add(action);
            }
        }

        /// <summary>
        /// Adds an action to container.
        /// </summary>
        /// <param name="type">Type of an action.</param>
        /// <param name="Id">Id of the action.</param>
        private void AddAction<T>(Type type, PosActionId Id, ILogger logger, IMapper mapper)
        {
            // Same as above with the mapper appended as a third constructor argument.
            IPosAction<T> action = Activator.CreateInstance(type, this.PosActionRepository.GetActionById(Id), logger, mapper) as IPosAction<T>;

            if (action != null)
            {
                this.Actions.Add(action);
            }
        }
    }
}

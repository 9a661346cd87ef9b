using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Services.Actions;
using miteRen.Presentation.Client.Model.Actions;

namespace miteRen.Presentation.Client.Services.Actions
{
    /// <summary>
    /// Represents the container for actions that work on every page (pushed by the register layout
    /// before its own container): opening the developer settings.
    /// </summary>
    public class GlobalActionContainer : ActionContainerBase
    {
        private readonly PosActionRepository PosActionRepository;

        public GlobalActionContainer(PosActionRepository posActionRepository)
        {
            PosActionRepository = posActionRepository;
            OnCreateActions();
        }

        protected override void OnCreateActions()
        {
            IPosAction? definition = PosActionRepository.GetActionById(PosActionId.DevOptions);
            if (definition is not null)
            {
                Actions.Add(new OpenDevSettingsAction(definition));
            }
        }

        protected override string OnGetId()
        {
            return nameof(GlobalActionContainer);
        }

        protected override string OnGetName()
        {
            return nameof(GlobalActionContainer);
        }
    }
}

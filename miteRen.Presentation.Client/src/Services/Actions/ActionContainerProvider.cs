/*
 * Maps each action group id to its container by resolving the container's concrete type from the
 * injected provider. The lifetime each container type was registered with therefore decides
 * whether callers share one instance. An id outside the four listed groups throws.
 */
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.UI.Services.Dialog;

namespace miteRen.Presentation.Client.Services.Actions
{
    /// <summary>
    /// Hands out the action container registered for each action group.
    /// </summary>
    public class ActionContainerProvider : IActionContainerProvider
    {
        private readonly IServiceProvider ServiceProvider;

        public ActionContainerProvider(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// GetRequiredService throws when a type is not registered, so every group handled here
        /// needs its container registered.
        /// </summary>
        public IActionContainer GetActionContainer(PosActionGroupId Id)
        {
            // Any other value, such as a PosActionGroupId member added without an arm here, throws
            // ArgumentOutOfRangeException carrying that id.
            return Id switch
            {
                PosActionGroupId.Global => ServiceProvider.GetRequiredService<GlobalActionContainer>(),
                PosActionGroupId.Register => ServiceProvider.GetRequiredService<RegisterActionContainer>(),
                PosActionGroupId.Dialog => ServiceProvider.GetRequiredService<DialogActionContainer>(),
                PosActionGroupId.Message => ServiceProvider.GetRequiredService<MessageActionContainer>(),
                _ => throw new ArgumentOutOfRangeException(nameof(Id), Id, null)
            };
        }

        public IActionContainer GetGlobalContainer()
        {
            return GetActionContainer(PosActionGroupId.Global);
        }
    }
}

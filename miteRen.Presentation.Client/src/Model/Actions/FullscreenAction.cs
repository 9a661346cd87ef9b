/*
 * Always enabled; for a RegisterStateViewModel context it asks the page service to exit full
 * screen, then runs the base action.
 */
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Register;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Model.Actions
{
    public class FullscreenAction : PosAction
    {
        public FullscreenAction(IPosAction action) : base(action)
        {
        }

        public override Task<bool> OnBeforeExecute(object? context)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// An exception from ExitFullScreen is swallowed so the base OnExecute still runs; other
        /// context types go straight to the base.
        /// </summary>
        public override Task OnExecute(object? context)
        {
            try
            {
                if (context is RegisterStateViewModel model)
                {
                    model.PageService.ExitFullScreen();
                }
            } catch
            {

            }
            
            return base.OnExecute(context);
        }
    }
}

/*
 * Drives a multi-step dialog. Each step is an action that fills a fresh SDialogOptions, and Next,
 * Back and GoTo move a step index within range. Nothing is applied until Bind supplies the
 * callback; after that, every step change rebuilds the options from the current step and passes
 * them to that callback.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.Interfaces;

namespace miteRen.Common.UI.Services.Dialog.Model
{
    public class SDialogUIState(CommonLocalizer loc) : DialogViewModelBase(loc)
    {
        public SDialogOptions Options { get; init; }
        public FlexibleDialogContext DialogContext { get; set; }
    }

    public abstract class DialogViewModelBase
    {
        private Action<SDialogOptions> _apply;
        public List<Action<SDialogOptions>> _steps;
        private readonly CommonLocalizer Loc;

        protected DialogViewModelBase(CommonLocalizer loc)
        {
            Loc = loc;
            _steps = [];
        }

        private SDialogOptions _currentStep { get; set; }

        public int Step { get; private set; } = 0;

        public void Bind(Action<SDialogOptions> apply)
        {
            _apply = apply;
            ApplyCurrent();
        }

        public void AddStep(Action<SDialogOptions> step)
        {
            _steps.Add(step);
        }

        /// <summary>
        /// Wraps the builder-style step as an options step; the builder receives the fresh options
        /// and this view model.
        /// </summary>
        public void AddStep(Action<DialogStepBuilder> step)
        {
            _steps.Add(opts =>
            {
                var builder = new DialogStepBuilder(Loc) { Options = opts, Vm = this };

                step(builder);
            });
        }

        public void Next()
        {
            // Moves stop at the ends: with three steps, Next at index 2 and Back at 0 do nothing,
            // and GoTo ignores indexes outside 0..2.
            if (Step >= (_steps.Count - 1))
                return;

            Step++;
            ApplyCurrent();
        }

        public void Back()
        {
            if (Step <= 0)
                return;

            Step--;
            ApplyCurrent();
        }

        public void GoTo(int step)
        {
            if (step < 0 || step >= _steps.Count)
                return;

            Step = step;
            ApplyCurrent();
        }

        private void ApplyCurrent()
        {
            if (_apply is null)
                return;

            // Building new options on each apply means settings from an earlier step never carry
            // over; with no steps, the defaults are applied.
            _currentStep = new SDialogOptions(Loc);
            if (Step < _steps.Count)
                _steps[Step].Invoke(_currentStep);

            _apply.Invoke(_currentStep);
        }

        public SDialogOptions GetCurrentStep()
        {
            return _currentStep;
        }
    }
}

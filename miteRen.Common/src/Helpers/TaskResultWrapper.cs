/*
 * Tracks one run of an asynchronous operation. Start opens a fresh completion source and marks the
 * run active. Setting Finished to true ends the run and passes Result and Exception to a one-shot
 * OnFinished callback in the derived class. Finished does not complete CompletionSource, so
 * whoever ends the run completes it through that property.
 */
using System;
using System.Threading.Tasks;

namespace miteRen.Common.Helpers
{
    public abstract class TaskResultWrapperBase
    {
        private bool _finished;
        private TaskCompletionSource _completionSource;
        public bool Repeat { get; set; }
        protected abstract void OnFinishInternal();

        public TaskCompletionSource CompletionSource { get { return _completionSource; } }
        /// <summary>
        /// Start replaces the source, so a task read from Completion before Start belongs to the
        /// previous run.
        /// </summary>
        public Task Completion { get { return _completionSource.Task; } }

        public Exception Exception { get; set; }

        public bool Finished
        {
            get
            {
                return _finished;
            }
            // Each assignment of true runs OnFinishInternal again, while assigning false only
            // resets the flag.
            set
            {
                _finished = value;
                if (_finished)
                {
                    IsRunning = false;
                    OnFinishInternal();
                }
            }
        }

        public bool IsRunning { get; private set; }

        protected TaskResultWrapperBase(bool finished)
        {
            _finished = finished;
            // RunContinuationsAsynchronously stops awaiters of Completion from running inline on
            // the thread that completes it. A wrapper created unfinished counts as running without
            // a call to Start.
            _completionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            IsRunning = !finished;
        }

        public void Start()
        {
            _completionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Finished = false;
            IsRunning = true;
            Exception = null;
        }
    }

    public class TaskResultWrapper : TaskResultWrapperBase
    {
        public TaskResultWrapper(bool finished) : base(finished) { }

        public Action<Exception> OnFinished { get; set; }

        protected override void OnFinishInternal()
        {
            OnFinished?.Invoke(Exception);
            // The callback is cleared after the call so a later Finished = true does not fire it
            // twice, and it must be set again for each run.
            OnFinished = null;
        }
    }

    public class TaskResultWrapper<T> : TaskResultWrapperBase
    {
        public TaskResultWrapper(bool finished) : base(finished) { }

        public Action<T, Exception> OnFinished { get; set; }

        public T Result { get; set; }

        protected override void OnFinishInternal()
        {
            // When Result is null and no Exception is set, OnFinished is dropped without being
            // called.
            if (Result != null || Exception != null)
            {
                OnFinished?.Invoke(Result, Exception);
            }
            OnFinished = null;
        }
    }
}

/*
 * ToastMessage is one notification whose required fields are fixed once it is created;
 * ToastOptions holds caller settings that default to five seconds and closable.
 */
using miteRen.Presentation.Client.Enumerations;

namespace miteRen.Presentation.Client.Model.Toast
{
    public class ToastMessage
    {
        public required Guid Id { get; init; }
        public required string Text { get; init; }
        public required ToastSeverity Severity { get; init; }
        public required TimeSpan Duration { get; init; }
        public required bool Closable { get; init; }
        public string Title { get; init; } = string.Empty;
        /// <summary>
        /// This is the only settable member, so a message can be marked as closing after it is
        /// created.
        /// </summary>
        public bool IsClosing { get; set; }
    }

    public class ToastOptions
    {
        public string Title { get; set; } = string.Empty;
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(5);
        public bool Closable { get; set; } = true;
    }
}

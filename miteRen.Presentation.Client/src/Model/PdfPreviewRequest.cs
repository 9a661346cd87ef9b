/*
 * Carries PDF bytes to a preview along with its download, email and print actions; each action
 * defaults to an already completed no-op task.
 */
namespace miteRen.Presentation.Client.Model
{
    public sealed class PdfPreviewRequest
    {
        public string Title { get; init; } = string.Empty;
        /// <summary>
        /// Marked required, so every object initializer must set it.
        /// </summary>
        public required byte[] PdfData { get; init; }
        public Func<Task> DownloadAsync { get; init; } = () => Task.CompletedTask;
        public Func<Task> SendEmailAsync { get; init; } = () => Task.CompletedTask;
        public Func<Task> PrintAsync { get; init; } = () => Task.CompletedTask;
        public bool ShowEmail { get; init; }
    }
}

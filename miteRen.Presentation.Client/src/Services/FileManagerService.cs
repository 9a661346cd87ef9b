/*
 * Lets the user pick a folder or a PDF save target with the Windows pickers, and writes byte
 * arrays to disk. Before each picker is shown, it is bound to the native handle of the first MAUI
 * window.
 */
using miteRen.Core.Application.Client.Services;
using Microsoft.Maui.Controls;
using WinRT.Interop;
using Windows.Storage;
using Windows.Storage.Pickers;


namespace miteRen.Presentation.Client.Services
{
    public class FileManagerService : IFileManagerService
    {
        /// <summary>
        /// Resolves to the chosen folder's path, or null when the user cancels the dialog.
        /// </summary>
        public async Task<string> PickFolderAsync()
        {
            var folderPicker = new FolderPicker();
            var window = Microsoft.Maui.Controls.Application.Current?.Windows[0];
            // WinUI pickers need an owner window, so the platform view of the first application
            // window is turned into a handle and attached before the picker is shown.
            var nativeWindow = WindowNative.GetWindowHandle(window?.Handler.PlatformView);
            InitializeWithWindow.Initialize(folderPicker, nativeWindow);

            folderPicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
            folderPicker.FileTypeFilter.Add("*");

            var folder = await folderPicker.PickSingleFolderAsync();

            return folder?.Path;
        }

        public async Task SaveFileAsync(string filePath, string fileName, byte[] data)
        {

            // A null or empty folder falls back to the user's Documents folder. WriteAllBytesAsync
            // overwrites any existing file with the same name.
            if (string.IsNullOrEmpty(filePath))
                filePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            await File.WriteAllBytesAsync(Path.Combine(filePath, fileName), data);
        }

        /// <summary>
        /// getData is only invoked after the user has confirmed a target, so cancelling the dialog
        /// skips producing the PDF bytes entirely.
        /// </summary>
        public async Task SavePdfAsync(string fileName, Func<Task<byte[]>> getData)
        {
            // The extension is stripped from the suggested name because DefaultFileExtension adds
            // ".pdf", so "report.pdf" is offered as "report".
            var floderPicker = new FileSavePicker
            {
                SuggestedStartLocation = PickerLocationId.DocumentsLibrary,
                SuggestedFileName = Path.GetFileNameWithoutExtension(fileName),
                DefaultFileExtension = ".pdf"
            };

            floderPicker.FileTypeChoices.Add("PDF", new List<string>() { ".pdf" });

            var window = Microsoft.Maui.Controls.Application.Current?.Windows[0];

            var nativeWindow = WindowNative.GetWindowHandle(window?.Handler.PlatformView);

            InitializeWithWindow.Initialize(floderPicker, nativeWindow);

            var file = await floderPicker.PickSaveFileAsync();

            if (file != null)
            {
                var data = await getData();
                await Windows.Storage.FileIO.WriteBytesAsync(file, data);
            }
        }
    }
}

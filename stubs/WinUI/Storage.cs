// Stand-in for WinRT's Windows.Storage pickers and files. Not the vendor's code; written from the
// callers in part 008. No picker dialog can be shown here: a picker takes its suggested location (and
// suggested file name), as a user pressing OK at once would.
namespace Windows.Storage.Pickers
{
    public enum PickerLocationId { DocumentsLibrary, ComputerFolder, Desktop, Downloads, PicturesLibrary }

    internal static class PickerLocations
    {
        // The library folders always exist on Windows; here they are named even where not made yet (the picker makes them).
        public static string PathOf(PickerLocationId id) => id switch
        {
            PickerLocationId.Desktop => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify),
            PickerLocationId.Downloads => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"),
            PickerLocationId.PicturesLibrary => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.DoNotVerify),
            PickerLocationId.ComputerFolder => Path.GetPathRoot(Environment.CurrentDirectory)!,
            _ => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify),
        };
    }

    public class FolderPicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }
        public IList<string> FileTypeFilter { get; } = new List<string>();

        public Task<StorageFolder?> PickSingleFolderAsync()
        {
            var path = PickerLocations.PathOf(SuggestedStartLocation);
            Directory.CreateDirectory(path);
            return Task.FromResult<StorageFolder?>(new StorageFolder(path));
        }
    }

    public class FileSavePicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }
        public string SuggestedFileName { get; set; } = "";
        public string DefaultFileExtension { get; set; } = "";
        public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();

        public Task<StorageFile?> PickSaveFileAsync()
        {
            var folder = PickerLocations.PathOf(SuggestedStartLocation);
            Directory.CreateDirectory(folder);
            var extension = DefaultFileExtension.Length > 0 ? DefaultFileExtension : FileTypeChoices.Values.SelectMany(v => v).FirstOrDefault() ?? "";
            return Task.FromResult<StorageFile?>(new StorageFile(Path.Combine(folder, SuggestedFileName + extension)));
        }
    }
}

namespace Windows.Storage
{
    public class StorageFolder(string path)
    {
        public string Path { get; } = path;
    }

    public class StorageFile(string path)
    {
        public string Path { get; } = path;
    }

    public static class FileIO
    {
        public static Task WriteBytesAsync(StorageFile file, byte[] buffer) => File.WriteAllBytesAsync(file.Path, buffer);
    }
}

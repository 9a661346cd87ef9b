// Part of the host stand-in: shows a folder of another file provider as a root, so that the app's own
// wwwroot (served by ASP.NET as _content/<assembly>/) is the web view's content root as on the device.
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;

namespace ProgramHost;

sealed class SubpathFileProvider(IFileProvider inner, string prefix) : IFileProvider
{
    public IFileInfo GetFileInfo(string subpath) => inner.GetFileInfo(prefix + subpath.TrimStart('/'));

    public IDirectoryContents GetDirectoryContents(string subpath) => inner.GetDirectoryContents(prefix + subpath.TrimStart('/'));

    public IChangeToken Watch(string filter) => inner.Watch(prefix + filter.TrimStart('/'));
}

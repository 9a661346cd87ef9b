using miteRen.Common.DTOs.Version;
using miteRen.Common.Interfaces;
using System.Reflection;

namespace miteRen.Presentation.Client.Services;

public class VersionService : IVersionService
{
    public VersionDto GetCurrentVersion() => 
        new(Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "0.0.0.0");
}

using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Localization;

namespace miteRen.Common.Localization.Shared.Interfaces
{
    /// <summary>
    /// This is from .NET Framework, doesn't need XML comments
    /// </summary>
    [SuppressMessage("Documentation", "CS1591:Missing XML comment for publicly visible type or member", Justification = "<Pending>")]
    public interface IZenmerexStringLocalizer : IStringLocalizer
    {
        /// <summary>
        /// Like the arguments indexer, but uses defaultValue as the format when the phrase is
        /// missing.
        /// </summary>
        LocalizedString this[string name, string defaultValue, params object[] arguments] { get; }

        
    }
}

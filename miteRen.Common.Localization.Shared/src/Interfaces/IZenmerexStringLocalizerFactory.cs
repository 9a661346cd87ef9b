using System.Diagnostics.CodeAnalysis;

namespace miteRen.Common.Localization.Shared.Interfaces
{
    /// <summary>
    /// This is from .NET Framework, doesn't need XML comments
    /// </summary>
    [SuppressMessage("Documentation", "CS1591:Missing XML comment for publicly visible type or member", Justification = "<Pending>")]
    public interface IZenmerexStringLocalizerFactory
    {
        /// <summary>
        /// Create Localizer for Specified Type
        /// </summary>
        IZenmerexStringLocalizer Create(Type resourceSource);
        /// <summary>
        /// The loader type must have a constructor taking the culture code as one string.
        /// </summary>
        IZenmerexStringLocalizer Create(Type resourceSource, string cultureCode);
        /// <summary>
        /// Both arguments are ignored by JsonStringLocalizerFactory.
        /// </summary>
        IZenmerexStringLocalizer Create(string baseName, string location);
        /// <summary>
        /// Sets the constructor arguments for the next Create(Type) calls.
        /// </summary>
        void SetParams(params object[] args);

        object[] GetParams();
    }
}

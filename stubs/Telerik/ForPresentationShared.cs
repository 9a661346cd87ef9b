// Stand-in for Telerik UI for Blazor (not served): members that 008's Shared components use.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components.Common
{
    /// <summary>Base class of the vendor's components; 008's item grids derive from it.</summary>
    public abstract class BaseComponent : ComponentBase, IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

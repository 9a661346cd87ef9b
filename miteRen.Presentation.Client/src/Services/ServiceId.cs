using miteRen.Common.Utils;

namespace miteRen.Presentation.Client.Services;

/// <summary>
/// Represents the base class for service identifiers tied to a unique lifetime scope.
/// </summary>
/// <remarks>Instances of this class are assigned a unique identifier upon construction and are intended to mark
/// service lifetimes managed by the framework. Typically, each scope (such as a request or operation) receives its own
/// instance, allowing for isolation and tracking of services within that scope. This class generates a GUID in its
/// parameterless constructor to avoid null pointer warnings and does not require explicit initialization by derived
/// classes.</remarks>
public class ServiceIdBase : ServiceId
{
    /// <summary>
    /// Assigned once in the constructor and never changed, so Id stays the same for the whole life
    /// of the instance.
    /// </summary>
    private readonly string id;

    /// <summary>
    /// Generates a GUID in parameterless constructor for singleton ScopedServiceScope, 
    /// it avoids null pointer warnings so it does not have to be initialized in derived classes.
    /// </summary>
    public ServiceIdBase()
    {
        id = GuidHelper.GetUUID();
    }

    /// <inheritdoc/>
    public string Id => id;
}

/// <summary>
/// Represents a singleton service scope identifier that provides a unique identifier for the lifetime of the singleton scope.
/// </summary>
/// <remarks>This class is typically used in dependency injection scenarios to auto-generate a GUID in its parameterless constructor 
/// to avoid null pointer warnings and does not require initialization explicitly in derived classes. Instances of this class are created once per application domain, ensuring that the Id property remains consistent 
/// throughout the lifetime of the singleton. This is useful for scenarios where a stable identifier is needed to 
/// distinguish between different service instances or for debugging purposes.</remarks>
public class SingletonServiceScope : ServiceIdBase, ISingletonScopedId
{
    /// <summary>
    /// Constructs a new instance of the singleton service scope, generating a unique identifier for its lifetime.
    /// </summary>
    public SingletonServiceScope()
    {
    }
}

/// <summary>
/// Provides a unique identifier for instances created with a transient lifetime.
/// </summary>
/// <remarks>This class generates a new identifier for each instance, enabling tracking and comparison of
/// transient scopes. It is useful for scenarios such as diagnostics, logging, or debugging where distinguishing between
/// different transient instances is required.</remarks>
public class TransientServiceScope : ServiceIdBase, ITransientScopedId
{
    /// <summary>
    /// Constructs a new instance of the transient service scope, generating a unique identifier for its lifetime.
    /// </summary>
    public TransientServiceScope()
    {
    }
}

/// <summary>
/// Represents an identifier for a scoped service, providing a unique identity for the duration of the scoped
/// lifetime.
/// </summary>
/// <remarks>This identifier is typically used to correlate services across different contexts, such as logging
/// or dependency injection, ensuring that each scoped service instance can be uniquely identified. The identifier is
/// shared across all services associated with the same scope, making it useful for tracing and debugging
/// purposes.</remarks>
public class ScopedServiceScope : ServiceIdBase, IScopedScopedId
{
    /// <summary>
    /// Constructs a new instance of the scoped service scope, generating a unique identifier for its lifetime.
    /// </summary>
    public ScopedServiceScope()
    {
    }
}

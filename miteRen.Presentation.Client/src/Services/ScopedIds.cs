namespace miteRen.Presentation.Client.Services;

/// <summary>Id of the one instance that lives as long as the application.</summary>
public interface ISingletonScopedId : ServiceId
{
}

/// <summary>Id of an instance made anew for each injection.</summary>
public interface ITransientScopedId : ServiceId
{
}

/// <summary>Id of the instance shared within one service scope.</summary>
public interface IScopedScopedId : ServiceId
{
}

namespace miteRen.Common.Models;

/// <summary>
/// Base of the parameter models that are stored as settings.
/// </summary>
[Serializable]
public class BaseParamModel
{
}

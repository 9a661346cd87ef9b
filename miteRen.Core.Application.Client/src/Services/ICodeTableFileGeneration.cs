/*
 * Exposes a generation's version number and lets callers mark it as replaced.
 */
namespace miteRen.Core.Application.Client.Services;

public interface ICodeTableFileGeneration
{
    long Version { get; }

    void MarkReplaced();
}

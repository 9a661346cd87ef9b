/*
 * Streams code-table search results as TDto for an entity type TEntity. Results are filtered
 * either by a predicate or by a key compared on a field named by a string.
 */
using System.Linq.Expressions;

namespace miteRen.Core.Application.Client.Services;

public interface ICodeTableSearchService
{
    IAsyncEnumerable<TDto> SearchCodeTable<TEntity, TDto>(Func<TEntity, bool> EntityFilter) where TEntity : class;
    IAsyncEnumerable<TDto> SearchCodeTable<TEntity, TDto>(string Key, string KeyField) where TEntity : class;

    IAsyncEnumerable<TDto> SearchCodeTableContains<TEntity, TDto>(string Key, string KeyField) where TEntity : class;
}

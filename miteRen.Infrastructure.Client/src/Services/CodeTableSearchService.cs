/*
 * Looks up entities of a given type through a fresh database context from the factory, and yields
 * each match mapped to a DTO with AutoMapper. Matching uses either a caller-supplied predicate or
 * a property named at runtime, compared as text either exactly or as a case-insensitive substring.
 * The context stays open until enumeration finishes.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace miteRen.Infrastructure.Client.Services
{
public class CodeTableSearchService : ICodeTableSearchService
{
    public CodeTableSearchService(IPosDbContextFactory dbFactory, IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    /// <summary>
    /// Because the filter is a delegate rather than an expression, the whole table is loaded and
    /// filtered in memory.
    /// </summary>
    public async IAsyncEnumerable<TDto> SearchCodeTable<TEntity, TDto>(Func<TEntity, bool> EntityFilter) where TEntity : class
    {
        await using (var dbContext = await DbFactory.CreateDbContextAsync())
        {
            var data = dbContext.Set<TEntity>().Where(EntityFilter).ToList();

            foreach (TEntity item in data)
                yield return Mapper.Map<TEntity, TDto>(item);
        }
    }

    /// <summary>
    /// An unknown property name yields an empty sequence. Null values never match, and other values
    /// match only when their ToString text equals Key exactly, case included.
    /// </summary>
    public async IAsyncEnumerable<TDto> SearchCodeTable<TEntity, TDto>(string Key, string KeyField) where TEntity : class
    {
        PropertyInfo property = typeof(TEntity).GetProperty(KeyField);
        if (property != null)
        {
            await using (var dbContext = await DbFactory.CreateDbContextAsync())
            {
                var data = dbContext.Set<TEntity>().ToList().Where(f => (property.GetValue(f) != null && property.GetValue(f).ToString().Equals(Key))).ToList();

                foreach (TEntity item in data)
                    yield return Mapper.Map<TEntity, TDto>(item);
            }
        }
    }

    public async IAsyncEnumerable<TDto> SearchCodeTableContains<TEntity, TDto>(string Key, string KeyField) where TEntity : class
    {
        PropertyInfo property = typeof(TEntity).GetProperty(KeyField);
        if (property != null)
        {
            await using (var dbContext = await DbFactory.CreateDbContextAsync())
            {
                // Both sides are lowercased, so Key "ab" matches a value "CAB".
                var data = dbContext.Set<TEntity>().ToList().Where(f => (property.GetValue(f) != null && property.GetValue(f).ToString().ToLower().Contains(Key.ToLower()))).ToList();

                foreach (TEntity item in data)
                    yield return Mapper.Map<TEntity, TDto>(item);
            }
        }
    }
}
}

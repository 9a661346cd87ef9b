/*
 * Resolves a service of type T and casts it; an unregistered reference type yields null rather
 * than an exception.
 */
using System;

namespace miteRen.Common.Extensions
{
    public static class ServiceProviderExtension
    {
        public static T GetRequiredService<T>(this IServiceProvider serviceProvider)
        {
            return (T)serviceProvider.GetService(typeof(T));
        }
    }
}

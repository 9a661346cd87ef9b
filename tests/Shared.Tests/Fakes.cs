using System.Reflection;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace Shared.Tests;

/// <summary>Service doubles for rendering 008 components: texts as their keys, interfaces answered by a handler.</summary>
public static class Fakes
{
    public sealed class KeyClientLocalizer() : ClientLocalizer(null!)
    {
        public override string Get(string key, params object[] arguments) => key;
    }

    public sealed class KeyCommonLocalizer() : CommonLocalizer(null!)
    {
        public override string Get(string key, params object[] arguments) => key;
    }

    /// <summary>Answers each call with the handler's value, or the return type's empty value.</summary>
    public class Fake : DispatchProxy
    {
        public Func<MethodInfo, object?[]?, object?>? Handler;

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            var answer = Handler?.Invoke(method!, args);
            if (answer != null) return answer;
            var type = method!.ReturnType;
            if (type == typeof(Task)) return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var inner = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(inner)
                    .Invoke(null, [inner.IsValueType ? Activator.CreateInstance(inner) : null]);
            }
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    public static T Make<T>(Func<MethodInfo, object?[]?, object?>? handler = null) where T : class
    {
        var proxy = DispatchProxy.Create<T, Fake>();
        ((Fake)(object)proxy).Handler = handler;
        return proxy;
    }
}

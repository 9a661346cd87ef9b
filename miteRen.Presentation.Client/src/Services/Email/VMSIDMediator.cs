/*
 * Keeps per-user tokens in an in-memory cache under lower-cased keys, each entry expiring 30
 * minutes after it is set. Any method given a null or empty user uses the User property instead.
 * UpdateCodeUser re-keys an entry stored under a code to a user name, or stores the code itself as
 * that user's token.
 */
using Microsoft.Extensions.Caching.Memory;

namespace miteRen.Presentation.Client.Services.Email;

public class VMSIDMediator
{
    private readonly IMemoryCache _cache;

    public VMSIDMediator(IMemoryCache cache)
	{
        _cache = cache;
        User = string.Empty;
    }

    public string User { get; set; }

    public bool Test { get; set; }

    /// <summary>
    /// Lower-cases the name so lookups ignore case: "Alice" and "alice" both map to
    /// "VMSIDMediator#alice".
    /// </summary>
    private string UserKey(string user)
    {
        return $"VMSIDMediator#{user.ToLower()}";
    }

    public bool HasToken(string? user = null)
    {
        if (string.IsNullOrEmpty(user))
        {
            user = User;
        }
        // True as soon as an entry exists, even if the stored value is null.
        return _cache.TryGetValue(UserKey(user), out _);
    }

    public string? GetToken(string? user = null)
    {
        if (string.IsNullOrEmpty(user))
        {
            user = User;
        }
        // Returns null both when no entry exists and when the stored value is null.
        if (_cache.TryGetValue(UserKey(user), out object? token) && token != null)
        {
            return (string)token;
        }
        return null;
    }

    public void SetToken(string token, string? user = null)
    {
        if (string.IsNullOrEmpty(user))
        {
            user = User;
        }
        // The TimeSpan overload sets an absolute expiry, so the token is dropped 30 minutes after
        // this call, however often it is read.
        _cache.Set(UserKey(user), token, TimeSpan.FromMinutes(30));
    }

    public void RemoveToken(string? user = null)
    {
        if (string.IsNullOrEmpty(user))
        {
            user = User;
        }
        _cache.Remove(UserKey(user));
    }

    /// <summary>
    /// If an entry exists under "abc", it moves to the user with a fresh 30-minute expiry.
    /// Otherwise the user's token becomes the string "abc" itself.
    /// </summary>
    public void UpdateCodeUser(string code, string user)
    {
        if (_cache.TryGetValue(UserKey(code), out object? token))
        {
            _cache.Remove(UserKey(code));
            _cache.Set(UserKey(user), token, TimeSpan.FromMinutes(30));
        }
        else
        {
            _cache.Set(UserKey(user), code, TimeSpan.FromMinutes(30));
        }
    }
}

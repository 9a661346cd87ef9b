/*
 * Carries a success flag, a list of errors and a key-value parameter bag for an operation's
 * result.
 */
using miteRen.Common.Models;

namespace miteRen.Common.Interfaces;

public interface IResult
{
    List<ErrorDescription> Errors { get; set; }
    bool Succeeded { get; set; }
    string ErrorLines { get; }

    IResult AddParam(string key, object value);

    object GetParam(string key);

    bool ParamExist(string key);
}

/// <summary>
/// The out modifier makes T covariant, so for reference types an IResult&lt;string&gt; can be used
/// where an IResult&lt;object&gt; is expected.
/// </summary>
public interface IResult<out T> : IResult 
{
    T Data { get; }
}

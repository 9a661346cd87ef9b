/*
 * Extends Result with a typed Data payload and factories that return Result<T> instead of Result.
 * Each Failure overload sets Succeeded to false and fills Errors from a list, one description, a
 * message, a title and message, or an exception. Success sets Succeeded to true and stores Data.
 * The Async variants wrap the same result in a completed task.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Common.Models;

public class Result<T> : Result, IResult<T>
{
    public T? Data { get; set; }

    /// <summary>
    /// The new modifier hides the base Failure, so calls made through Result&lt;T&gt; get a typed
    /// result; Data keeps its default.
    /// </summary>
    public new static Result<T> Failure(IEnumerable<ErrorDescription> errors) =>
        new()
        {
            Succeeded = false,
            Errors = errors.ToList()
        };

    public new static Result<T> Failure(ErrorDescription error) =>
        new()
        {
            Succeeded = false,
            Errors = [error]
        };

    public new static Result<T> Failure(string error) =>
        new()
        {
            Succeeded = false,
            Errors =
            [
                new ErrorDescription()
                {
                    Error = error
                }
            ]
        };

    /// <summary>
    /// Only Result&lt;T&gt; offers a title plus message; the base class has no two-string overload,
    /// so this one needs no new modifier.
    /// </summary>
    public static Result<T> Failure(string title, string error) =>
        new()
        {
            Succeeded = false,
            Errors =
            [
                new ErrorDescription()
                {
                    Title = title,
                    Error = error
                }
            ]
        };

    /// <summary>
    /// Copies exception.Message into Error and keeps the exception itself; passing null throws when
    /// Message is read.
    /// </summary>
    public new static Result<T> Failure(Exception exception) =>
        new()
        {
            Succeeded = false,
            Errors =
            [
                new ErrorDescription()
                {
                    Error = exception.Message,
                    Exception = exception
                }
            ]
        };

    public new static Task<Result<T>> FailureAsync(IEnumerable<ErrorDescription> errors) => Task.FromResult(Failure(errors));

    public new static Task<Result<T>> FailureAsync(ErrorDescription errors) => Task.FromResult(Failure(errors));

    public new static Task<Result<T>> FailureAsync(string error) => Task.FromResult(Failure(error));


    /// <summary>
    /// Errors stays empty because the base parameterless constructor sets it; a null data value is
    /// stored as is.
    /// </summary>
    public static Result<T> Success(T data) =>
        new()
        {
            Succeeded = true,
            Data = data
        };

    public static Task<Result<T>> SuccessAsync(T data) => Task.FromResult(Success(data));
}

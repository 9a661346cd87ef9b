/*
 * Reports whether an operation succeeded, together with a list of error descriptions and a
 * per-result dictionary of named parameters. Both constructors are internal, so code outside the
 * assembly builds results through the static Success and Failure factories. The Async variants
 * return the same object in a completed task. ErrorLines joins the error messages into one text
 * for display, and AddParam returns the result so that calls can be chained.
 */
using miteRen.Common.Interfaces;
using System.Text;
using System.Threading.Tasks;

namespace miteRen.Common.Models
{
    public class Result : IResult
    {
        /// <summary>
        /// Private to each instance; keys use the default case-sensitive comparer, so "Id" and "id"
        /// are separate params.
        /// </summary>
        private readonly Dictionary<string, object?> ResultParams = [];

        /// <summary>
        /// Used by Result&lt;T&gt; object initializers; it starts Errors as an empty list rather
        /// than null.
        /// </summary>
        internal Result()
        {
            Errors = [];
        }

        /// <summary>
        /// Copies errors with ToList, so later changes to the caller's sequence do not reach
        /// Errors; a null sequence throws, and succeeded is not checked against the errors.
        /// </summary>
        internal Result(bool succeeded, IEnumerable<ErrorDescription> errors)
        {
            Succeeded = succeeded;
            Errors = errors.ToList();
        }

        public bool Succeeded { get; set; }

        public List<ErrorDescription> Errors { get; set; }

        /// <summary>
        /// Rebuilt on every read from each Error followed by a newline; errors "A" and "B" give
        /// "A", newline, "B", newline, and an empty list gives "". Titles and exceptions are left
        /// out.
        /// </summary>
        public string ErrorLines
        {
            get
            {
                var errorText = new StringBuilder();

                foreach (var error in Errors)
                {
                    errorText.AppendLine(error.Error);
                }

                return errorText.ToString();
            }

        }

        /// <summary>
        /// Overwrites an existing key instead of throwing, so AddParam("a", 1).AddParam("a", 2)
        /// leaves 2; a null key throws.
        /// </summary>
        public IResult AddParam(string key, object? value)
        {
            ResultParams[key] = value;
            return this;
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with null; ParamExist tells the
        /// two apart.
        /// </summary>
        public object? GetParam(string key)
        {
            if (ResultParams.TryGetValue(key, out var value))
            {
                return value;
            }

            return null;
        }

        public bool ParamExist(string key)
        {
            return ResultParams.ContainsKey(key);
        }

        /// <summary>
        /// Builds a new instance with an empty error list on each call.
        /// </summary>
        public static Result Success()
        {
            return new Result(true, []);
        }

        public static Task<Result> SuccessAsync()
        {
            return Task.FromResult(new Result(true, []));
        }

        /// <summary>
        /// Copies errors into a new list owned by the result; an empty sequence still yields
        /// Succeeded false with no errors.
        /// </summary>
        public static Result Failure(IEnumerable<ErrorDescription> errors)
        {
            const bool succeeded = false;
            List<ErrorDescription> descriptions = [];
            descriptions.AddRange(errors);

            return new Result(succeeded, descriptions);
        }

        public static Result Failure(ErrorDescription error)
        {
            const bool succeeded = false;
            var descriptions = new List<ErrorDescription>
            {
                error
            };
            return new Result(succeeded, descriptions);
        }

        /// <summary>
        /// Wraps the message in a description whose Title and PropertyName stay empty.
        /// </summary>
        public static Result Failure(string error)
        {
            const bool succeeded = false;
            var descriptions = new List<ErrorDescription>
            {
                new() {Error = error}
            };
            return new Result(succeeded, descriptions);
        }

        /// <summary>
        /// Reads exception.Message, so a null exception throws here.
        /// </summary>
        public static Result Failure(Exception exception)
        {
            const bool succeeded = false;
            var descriptions = new List<ErrorDescription>
            {
                new() {Error = exception.Message, Exception = exception}
            };
            return new Result(succeeded, descriptions);
        }

        /// <summary>
        /// Passes errors.ToList() straight to the constructor, with the same effect as
        /// Failure(errors).
        /// </summary>
        public static Task<Result> FailureAsync(IEnumerable<ErrorDescription> errors)
        {
            const bool succeeded = false;

            return Task.FromResult(new Result(succeeded, errors.ToList()));
        }

        public static Task<Result> FailureAsync(ErrorDescription error)
        {
            const bool succeeded = false;
            var descriptions = new List<ErrorDescription>
            {
                error
            };
            return Task.FromResult(new Result(succeeded, descriptions));
        }

        public static Task<Result> FailureAsync(string error)
        {
            const bool succeeded = false;
            var descriptions = new List<ErrorDescription>
            {
                new() {Error = error}
            };

            return Task.FromResult(new Result(succeeded, descriptions));
        }

        public static Task<Result> FailureAsync(Exception exception)
        {
            const bool succeeded = false;
            var descriptions = new List<ErrorDescription>
            {
                new() {Error = exception.Message, Exception = exception}
            };
            return Task.FromResult(new Result(succeeded, descriptions));
        }
    }
}

/*
 * Checks two Result behaviours. ErrorLines ends every error with a newline and is empty on
 * success. Params keep a stored null apart from a missing key, and a repeated AddParam replaces
 * the earlier value.
 */
using miteRen.Common.Models;

namespace Common.Tests;

/// <summary>Result is what every request handler answers with.</summary>
public class ResultTests
{
    [Fact]
    public void Failures_list_their_errors_line_by_line()
    {
        var result = Result.Failure([new ErrorDescription { Error = "first" }, new ErrorDescription { Error = "second" }]);

        Assert.False(result.Succeeded);
        Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, result.ErrorLines);
        Assert.Equal(string.Empty, Result.Success().ErrorLines);
    }

    [Fact]
    public void Params_tell_a_missing_key_from_a_null_value()
    {
        var result = Result.Success();
        // AddParam returns the result, so the calls chain; the second count replaces the first,
        // and the result reads 2.
        result.AddParam("SyncErrors", null).AddParam("count", 1).AddParam("count", 2);

        Assert.True(result.ParamExist("SyncErrors"));
        Assert.Null(result.GetParam("SyncErrors"));
        Assert.False(result.ParamExist("missing"));
        Assert.Equal(2, result.GetParam("count"));
    }
}

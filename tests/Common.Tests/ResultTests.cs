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
    public void Typed_results_carry_data_or_the_exception()
    {
        var ok = Result<int>.Success(42);
        Assert.True(ok.Succeeded);
        Assert.Equal(42, ok.Data);

        var error = new InvalidOperationException("boom");
        var failed = Result<int>.Failure(error);
        Assert.False(failed.Succeeded);
        Assert.Same(error, failed.Errors.Single().Exception);
        Assert.Equal("boom", failed.Errors.Single().Error);
    }

    [Fact]
    public void Params_tell_a_missing_key_from_a_null_value()
    {
        var result = Result.Success();
        result.AddParam("SyncErrors", null).AddParam("count", 1).AddParam("count", 2);

        Assert.True(result.ParamExist("SyncErrors"));
        Assert.Null(result.GetParam("SyncErrors"));
        Assert.False(result.ParamExist("missing"));
        Assert.Equal(2, result.GetParam("count"));
    }
}

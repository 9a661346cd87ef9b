/*
 * Pairs an id of any type with text; ToString returns only the text.
 */
namespace miteRen.Common.Models;

public record IdTextModel<T>(T Id, string Text)
{
    public override string ToString()
    {
        return Text;
    }
}

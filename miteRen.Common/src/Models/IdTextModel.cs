/*
 * Pairs an int id with text in a positional record with value equality.
 */
namespace miteRen.Common.Models;
public record IdTextModel(int Id, string Text);

/*
 * Describes one error by title, message, optional exception and property name; the strings start
 * empty.
 */
using System;

namespace miteRen.Common.Models;

public class ErrorDescription
{
    public string Title { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
    public Exception? Exception { get; set; }
    public string PropertyName { get; set; } = string.Empty;
}

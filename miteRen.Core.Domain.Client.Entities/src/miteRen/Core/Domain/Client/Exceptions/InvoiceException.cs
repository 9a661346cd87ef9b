/*
 * Plain exception that takes only a message and adds no fields.
 */
namespace miteRen.Core.Domain.Client.Exceptions;

public class InvoiceException : Exception
{
    public InvoiceException(string message) : base(message)
    {
    }
}

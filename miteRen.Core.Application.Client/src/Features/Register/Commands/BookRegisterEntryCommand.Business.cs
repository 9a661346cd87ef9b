/*
 * Books invoices and gift card sales to the register in one command. The handler resolves
 * IRegisterService in its own scope and calls its BookRegisterEntry overloads, invoices first and
 * then gift cards, skipping any empty list. The result tuple holds an overall flag, the invoice
 * strings returned and the gift card string.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.Register.Commands;

public class BookRegisterEntryCommand : IRequest<Result<(bool, List<string>, string)>>
{
    public List<RegisterInvoiceDto> Invoices { get; set; } = [];
    public List<GiftCardSaleDto> GiftCards { get; set; } = [];
}

public class BookRegisterEntryCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<BookRegisterEntryCommand, Result<(bool, List<string>, string)>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<(bool, List<string>, string)>> Handle(BookRegisterEntryCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                // Starts true and is ANDed with each call's flag, so one false keeps it false.
                // With both lists empty, no call is made and the result is (true, empty list,
                // empty string).
                bool sync = true;

                List<string> invoiceBook = [];
                string giftCardBook = string.Empty;

                if (command.Invoices.Any())
                {
                    var (success, numbers) = await service.BookRegisterEntry(command.Invoices, cancellationToken);
                    sync &= success;
                    invoiceBook.AddRange(numbers);
                }

                if (command.GiftCards.Any())
                {
                    var (success, number) = await service.BookRegisterEntry(command.GiftCards, cancellationToken);
                    sync &= success;
                    giftCardBook = number;
                }
                // Success is returned even when the flag is false; only an exception gives a
                // failed Result, and any strings from a call that already finished are then lost.
                return await Result<(bool, List<string>, string)>.SuccessAsync((sync, invoiceBook, giftCardBook));
            }
        }
        catch (Exception ex)
        {
            return await Result<(bool, List<string>, string)>.FailureAsync(ex.Message);
        }
    }
}

/*
 * Tests the register booking command against a fake register service that tells its two calls
 * apart by their argument. Booking builds a mediator whose fake logs each call in order and
 * returns fixed outcomes. That lets the tests check how the handler combines them into a (synced,
 * invoice numbers, gift card number) tuple, that invoices are booked before gift cards, and that a
 * faulted invoice call stops the handler before the gift cards.
 */
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace Application.Tests;

public class RegisterBookingTests
{
    /// <summary>
    /// invoicesBooked and giftCardsBooked become the flags the fake reports; when invoiceFault is
    /// set, the invoice call returns a faulted task instead.
    /// </summary>
    private static MediatR.IMediator Booking(List<string> calls, bool invoicesBooked, bool giftCardsBooked, Exception? invoiceFault = null)
        => Mediator.Create(s => s.AddScoped(_ => Fake<IRegisterService>.With(new()
        {
            ["BookRegisterEntry"] = a =>
            {
                // Any first argument that is not a list of invoices is taken to be the gift card
                // call.
                if (a[0] is List<RegisterInvoiceDto> invoices)
                {
                    calls.Add("invoices");
                    return invoiceFault != null
                        ? Task.FromException<(bool, List<string>)>(invoiceFault)
                        : Task.FromResult((invoicesBooked, invoices.Select(i => i.Number).ToList()));
                }
                calls.Add("gift cards");
                // The gift card call always answers with the number GC-7.
                return Task.FromResult((giftCardsBooked, "GC-7"));
            },
        })));

    [Fact]
    public async Task Invoices_and_gift_cards_are_booked_into_one_entry_result()
    {
        var calls = new List<string>();
        var mediator = Booking(calls, invoicesBooked: true, giftCardsBooked: true);

        var result = await mediator.Send(new BookRegisterEntryCommand
        {
            Invoices = [new RegisterInvoiceDto { Number = "15" }, new RegisterInvoiceDto { Number = "16" }],
            GiftCards = [new GiftCardSaleDto()],
        });

        Assert.True(result.Succeeded);
        var (synced, invoiceNumbers, giftCardNumber) = result.Data;
        Assert.True(synced);
        Assert.Equal(["15", "16"], invoiceNumbers);
        Assert.Equal("GC-7", giftCardNumber);
        Assert.Equal(["invoices", "gift cards"], calls);
    }

    [Fact]
    public async Task Sync_is_false_when_either_part_fails_and_nothing_to_book_calls_no_service()
    {
        var calls = new List<string>();
        var partly = await Booking(calls, invoicesBooked: true, giftCardsBooked: false)
            .Send(new BookRegisterEntryCommand { Invoices = [new RegisterInvoiceDto { Number = "1" }], GiftCards = [new GiftCardSaleDto()] });
        Assert.True(partly.Succeeded);
        // Item1 is the synced flag: the invoices booked but the gift cards did not, so the
        // combined entry reports false while the result still succeeds.
        Assert.False(partly.Data.Item1);

        calls.Clear();
        // A command with no invoices and no gift cards succeeds as synced, with an empty list and
        // an empty string, and the call log stays empty.
        var empty = await Booking(calls, true, true).Send(new BookRegisterEntryCommand());
        Assert.True(empty.Succeeded);
        Assert.True(empty.Data.Item1);
        Assert.Empty(empty.Data.Item2);
        Assert.Equal(string.Empty, empty.Data.Item3);
        Assert.Empty(calls);
    }

    [Fact]
    public async Task Failed_invoice_booking_stops_before_gift_cards_and_fails_with_its_message()
    {
        var calls = new List<string>();
        var result = await Booking(calls, true, true, new InvalidOperationException("server offline"))
            .Send(new BookRegisterEntryCommand { Invoices = [new RegisterInvoiceDto()], GiftCards = [new GiftCardSaleDto()] });

        Assert.False(result.Succeeded);
        Assert.Equal("server offline", Assert.Single(result.Errors).Error);
        // Only the invoice call is logged, which shows the gift card booking never started after
        // the fault.
        Assert.Equal(["invoices"], calls);
    }
}

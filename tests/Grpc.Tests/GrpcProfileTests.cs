/*
 * Round-trips client DTOs through GrpcProfile: an invoice becomes an Invoice message whose
 * SerializedInvoice holds the DTO as JSON, and a voucher goes to a Voucher message and back.
 */
using System.Text.Json;
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.gRPC.Mapping;
using miteRen.gRPC.Protos;

namespace Grpc.Tests;

/// <summary>Maps the client's DTOs through 004's GrpcProfile to the generated messages and back.</summary>
public class GrpcProfileTests
{
    private readonly IMapper mapper = new MapperConfiguration(cfg => cfg.AddProfile<GrpcProfile>()).CreateMapper();

    [Fact]
    public void Invoice_travels_as_its_JSON_and_keeps_its_fields()
    {
        var invoice = new InvoiceDto
        {
            Id = "i1",
            Year = 2026,
            InvoiceNumber = 7,
            InternalInvoiceNumber = "7",
            BusinessPremiseId = "PP1",
            ElectronicDeviceId = "BLG1",
            CustomerName = "Novak d.o.o.",
            Items = [new InvoiceItemDto { ItemCode = "A1", Quantity = 2m }],
        };

        var message = mapper.Map<Invoice>(invoice);
        // The invoice is read back by deserializing SerializedInvoice rather than by mapping the
        // message back, so this checks the JSON itself.
        var back = JsonSerializer.Deserialize<InvoiceDto>(message.SerializedInvoice)!;

        Assert.Equal(("i1", 2026, 7, "7", "PP1", "BLG1", "Novak d.o.o."),
            (back.Id, back.Year, back.InvoiceNumber, back.InternalInvoiceNumber, back.BusinessPremiseId, back.ElectronicDeviceId, back.CustomerName));
        Assert.Equal("A1", Assert.Single(back.Items).ItemCode);
        Assert.Equal(2m, back.Items[0].Quantity);
    }

    [Fact]
    public void Voucher_dates_left_empty_come_back_empty()
    {
        var sold = new DateTime(2026, 12, 13, 9, 30, 0, DateTimeKind.Utc);
        var voucher = new VoucherDto { ItemCode = "V50", Serial = "S1", SaleDateTime = sold };

        // Only the sale date is set; the issue and usage dates must come back null rather than as
        // a default date.
        var back = mapper.Map<VoucherDto>(mapper.Map<Voucher>(voucher));

        Assert.Null(back.IssueDateTime);
        Assert.Null(back.UsageDateTime);
        Assert.Equal(sold, back.SaleDateTime);
    }
}

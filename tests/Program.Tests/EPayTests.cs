/*
 * Drives ePayInterface against a one-shot TCP terminal on loopback. Terminal starts the listener,
 * records the request byte by byte and sends back a reply framed with 0x02 and 0x03 0x0A. The
 * tests then compare the request bytes and the parsed response. One parses a full sale reply; the
 * other parses an error reply that closes the connection and carries the number of an invoice
 * still awaiting confirmation.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Dratetia.ePay;
using Dratetia.ePay.Messages;

namespace Program.Tests;

public class EPayTests
{
    /// <summary>
    /// A terminal on 127.0.0.1 that reads one STX…ETX NL request and answers with one framed reply;
    /// the task gives the request bytes as they came over the wire.
    /// </summary>
    private static (ePayInterface, Task<byte[]>) Terminal(string reply)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var request = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            // The listener stops after one accept, so each terminal serves a single connection.
            listener.Stop();
            var stream = client.GetStream();
            var got = new List<byte>();
            var one = new byte[1];
            // Reading one byte at a time stops right after the ETX NL pair, so the reply can then
            // be sent; the loop also ends if the stream closes. Count above 2 needs at least one
            // byte before the pair.
            while (!(got.Count > 2 && got[^2] == 0x03 && got[^1] == 0x0A) && await stream.ReadAsync(one) == 1)
                got.Add(one[0]);
            await stream.WriteAsync((byte[])[0x02, .. Encoding.UTF8.GetBytes(reply), 0x03, 0x0A]);
            return got.ToArray();
        });
        var epay = new ePayInterface(new ePayConsoleLogger());
        epay.SetUp(new ePayInterfaceSettings { Port = ((IPEndPoint)listener.LocalEndpoint).Port, Timeout = 10000, ConnectTimeout = 2000 });
        return (epay, request);
    }

    [Fact]
    public async Task Sale_IsFramedAndItsReplyParsed()
    {
        // The reply has 46 pipe-separated fields, empty except those the assertions read back.
        var reply = new string[46];
        Array.Fill(reply, "");
        (reply[0], reply[1], reply[2], reply[3], reply[5], reply[6], reply[7]) = ("010", "T1", "1500", "0", "EUR", "4111********1111", "42");
        (reply[9], reply[11], reply[12], reply[13], reply[15], reply[16], reply[29], reply[35], reply[45]) = ("AB12", "APPROVED", "1", "1", "26/12/13", "10:15:00", "0", "3", "1");
        var (epay, request) = Terminal(string.Join("|", reply));

        var rsp = epay.PerformSale("T1", 1500);

        // The request is framed the same way: 18 pipe-separated fields, starting with the terminal
        // id, a code, an empty field and the amount, then empty ones.
        Assert.Equal("\u0002T1|010||1500" + new string('|', 14) + "\u0003\n", Encoding.UTF8.GetString(await request));
        Assert.False(rsp.HasErrorOccured);
        var tr = rsp.TransactionDetails;
        Assert.Equal(("T1", ePayTrRsp.TransactionType.Sale, ePayTrRsp.TransactionStatus.Approved, 42), (tr.TerminalId, tr.Type, tr.Status, tr.InvoiceNumber));
        Assert.Equal(1500, tr.AuthorizedAmount); // a zero authorised amount on a sale means the requested one
        Assert.Equal(ePayTrRsp.CardholderVerificationMethod.PinVerified, tr.VerificationMethod); // 3 is folded to 2
        Assert.Equal(new DateTime(2026, 12, 13, 10, 15, 0), tr.TransactionDate);
        Assert.True(tr.ContactlessDevice);
    }

    [Fact]
    public async Task ErrorReply_EndsTheExchangeAndCarriesThePendingInvoice()
    {
        var (epay, request) = Terminal("002|T1|1001|Confirm Command Has not been Received Yet!, invoiceNr: 123");

        var rsp = epay.PerformSale("T1", 700);
        // Awaiting the request makes sure the exchange has finished before the results and the
        // connection state are checked.
        await request;

        Assert.True(rsp.HasErrorOccured);
        Assert.Equal(ePayErrorMsg.ErrorReason.WaitingConfirmCommand, rsp.ErrorMessage.Reason);
        Assert.Equal(123, rsp.ErrorMessage.ConfirmData.InvoiceNumber);
        Assert.False(epay.IsConnected()); // an error reply is terminating
    }
}

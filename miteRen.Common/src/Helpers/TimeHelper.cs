/*
 * Queries an NTP server for the current time over UDP, and lists localized weekday names starting
 * on Monday.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using miteRen.Common.Models;

namespace miteRen.Common.Helpers
{
    public static class TimeHelper
    {
        private const string ntpServer = "pool.ntp.org";

        public static async Task<DateTime?> GetNTPTime()
        {
            try
            {
                byte[] ntpData = new byte[48];
                ntpData[0] = 0x1B;
                // Only the first address resolved for the pool name is tried, and the socket below
                // is IPv4.
                IPEndPoint ipEndPoint = new((await Dns.GetHostEntryAsync(ntpServer)).AddressList[0], 123);
                using Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { SendTimeout = 5000, ReceiveTimeout = 5000 };
                using CancellationTokenSource cts = new(TimeSpan.FromSeconds(5));
                // One five-second token bounds connect, send and receive together, and any failure
                // or timeout lands in the catch and yields null.
                await socket.ConnectAsync(ipEndPoint, cts.Token);
                await socket.SendAsync(ntpData, cts.Token);
                await socket.ReceiveAsync(ntpData, cts.Token);
                socket.Close();

                // Bytes 40-47 are the reply's transmit timestamp: big-endian 32-bit seconds since
                // 1900 followed by a 32-bit fraction of a second.
                ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
                ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];

                // The fraction is scaled to milliseconds over 2^32, so 0x80000000 adds 500 ms. The
                // result is UTC time with DateTimeKind.Unspecified.
                ulong milliseconds = intPart * 1000 + (fractPart * 1000) / 0x100000000L;
                DateTime networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

                return networkDateTime;
            }
            catch
            {
                return null;
            }

        }

        public static List<IdTextModel<DayOfWeek>> GetLocalizedDaysOfWeek(CultureInfo? culture = null)
        {
            if(culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }

            DateTimeFormatInfo dtfi = culture.DateTimeFormat;
            var result = new List<IdTextModel<DayOfWeek>>();

            // DayNames is indexed with Sunday = 0, so Monday through Saturday are taken first and
            // Sunday is appended, which gives a Monday-first week.
            for (int i = 1; i <= 6; i++)
            {
                var day = (DayOfWeek)i;
                string localizedName = dtfi.DayNames[i];
                result.Add(new IdTextModel<DayOfWeek>(day, localizedName));
            }

            result.Add(new IdTextModel<DayOfWeek>(DayOfWeek.Sunday, dtfi.DayNames[0]));

            return result;
        }
    }
}

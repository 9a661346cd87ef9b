// Stand-in for WinRT's Windows.System.Profile.SystemIdentification, Windows.Storage.Streams.IBuffer
// and System.Runtime.InteropServices.WindowsRuntime's IBuffer.ToArray. Not the vendor's code;
// written from the callers.
using System.Security.Cryptography;
using System.Text;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    internal sealed class ByteBuffer(byte[] data) : IBuffer
    {
        internal byte[] Data { get; } = data;
        public uint Capacity => (uint)Data.Length;
        public uint Length { get; set; } = (uint)data.Length;
    }
}

namespace Windows.System.Profile
{
    using Windows.Storage.Streams;

    public enum SystemIdentificationSource { None, Tpm, Uefi, Registry }

    public sealed class SystemIdentificationInfo
    {
        internal SystemIdentificationInfo(IBuffer id, SystemIdentificationSource source) { Id = id; Source = source; }
        public IBuffer Id { get; }
        public SystemIdentificationSource Source { get; }
    }

    /// <summary>
    /// The machine's id as this host knows it (machine-id file, or the machine name), scoped to the
    /// publisher by hashing it with the entry assembly's publisher name: the same machine and
    /// publisher always give the same 32 bytes.
    /// </summary>
    public static class SystemIdentification
    {
        public static SystemIdentificationInfo? GetSystemIdForPublisher()
        {
            string? machineId = null;
            foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                if (File.Exists(path)) { machineId = File.ReadAllText(path).Trim(); break; }
            machineId ??= Environment.MachineName;
            if (string.IsNullOrWhiteSpace(machineId)) return null;
            var publisher = global::System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "";
            var id = SHA256.HashData(Encoding.UTF8.GetBytes(publisher + "|" + machineId));
            return new SystemIdentificationInfo(new ByteBuffer(id), SystemIdentificationSource.Registry);
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    using global::Windows.Storage.Streams;

    public static class WindowsRuntimeBufferExtensions
    {
        public static byte[] ToArray(this IBuffer source) =>
            source is ByteBuffer b ? b.Data[..(int)b.Length] : throw new ArgumentException("Unknown buffer type.", nameof(source));
    }
}

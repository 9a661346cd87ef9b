namespace miteRen.Device.Common.Services;

/// <summary>
/// Single-byte commands sent to a payment terminal outside a frame.
/// </summary>
public enum PosCustomCharCommandsEnum : byte
{
    ACK = 0x06,
    NAK = 0x15
}

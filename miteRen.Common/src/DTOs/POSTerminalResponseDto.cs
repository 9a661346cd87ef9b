/*
 * Records which POS terminal was used, its request and response as untyped objects, and whether it
 * succeeded.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs
{
    public class POSTerminalResponseDto
    {
        public POSTerminal POSTerminal { get; set; }
        public object? Request { get; set; } = null;
        public object? Response { get; set; } = null;
        public bool Success { get; set; }
    }
}

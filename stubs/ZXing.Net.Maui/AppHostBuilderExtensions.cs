// Stand-in for ZXing.Net.Maui.Controls' UseBarcodeReader. Not the vendor's code; written from the
// caller (MauiProgram). The camera reader registers no handler here: this machine has no camera view,
// and scanning goes through the keyboard-wedge and serial scanners that part 008 reads itself.
using Microsoft.Maui.Hosting;

namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}

/*
 * Entry point that sets up COM wrappers and then starts the WinUI application. Inside the start
 * callback, it installs a dispatcher-queue synchronization context for the current thread before
 * it constructs App, so continuations resume on that thread.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Dispatching;
using System.Threading;
using WinRT;
using Microsoft.Maui.Hosting;
using Microsoft.Maui;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace miteRen.Presentation.Client.WinUI
{
    public static class Program
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.STAThreadAttribute]
        static void Main(string[] args)
        {
            ComWrappersSupport.InitializeComWrappers();
            Microsoft.UI.Xaml.Application.Start((p) => {
                var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
                SynchronizationContext.SetSynchronizationContext(context);
                new App();
            });
        }
    };
}

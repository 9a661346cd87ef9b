// Stand-in for the Windows host program (WinUI/Program.cs, App.xaml.cs), which can't build here:
// it starts MauiProgram.CreateMauiApp() and serves the BlazorWebView to a browser (see Start.cs).
return await ProgramHost.Start.RunAsync(args);

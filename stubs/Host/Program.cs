// Stand-in for the Windows host program (WinUI/Program.cs, App.xaml.cs), which can't build here.
// It will call MauiProgram.CreateMauiApp() and serve the BlazorWebView to a browser once part 008 builds.
Console.WriteLine("The program's start (008 MauiProgram) is not in the build yet; see README.md.");
return 1;

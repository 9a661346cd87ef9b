// Stand-in for the back end: `dotnet run --project stubs/Backend [-- DATA_FOLDER]` serves the client's
// gRPC calls on https://127.0.0.1:7215 (the client's default address is https://localhost:7215).
var dataDirectory = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
var app = Backend.BackendServer.Build(dataDirectory);
Console.WriteLine($"Back-end stand-in on https://127.0.0.1:{Backend.BackendServer.DefaultPort}; trust {Path.Combine(dataDirectory, "backend.crt")} on the client.");
app.Run();

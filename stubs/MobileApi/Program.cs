// Mobile API stand-in: dotnet run -- [--port 5080] [--data data.json]
using Gallevan.MobileApi;

var port = 5080;
var data = Path.Combine(AppContext.BaseDirectory, "data.json");
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--port")
        port = int.Parse(args[i + 1]);
    if (args[i] == "--data")
        data = args[i + 1];
}

var server = await MobileApiServer.StartAsync(ApiState.Load(data), port);
Console.WriteLine($"Mobile API stand-in listening on {server.BaseUrl}");
await server.App.WaitForShutdownAsync();

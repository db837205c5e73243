// Starts the stand-in proxy: CorsProxy <prefix> <folder of saved pages>; it runs until stopped.
using CorsProxy;

using CorsProxyServer server = new(args[0], args[1]);
server.Start();
Console.WriteLine($"Serving {args[1]} at {args[0]}?quest=<url>");
await Task.Delay(Timeout.Infinite);

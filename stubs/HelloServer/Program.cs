// Stand-in for Hello's backend server: command line entry.
// dotnet run --project stubs/HelloServer -- --port 12001 [--data <folder>] [--seed <file>]
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace HelloServer
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            int port = 12001;
            string data = null, seed = null;
            for (int i = 0; i < args.Length; i += 2)
            {
                string val = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--port" && int.TryParse(val, out var p)) port = p;
                else if (args[i] == "--data" && val != null) data = val;
                else if (args[i] == "--seed" && val != null) seed = val;
                else { Console.Error.WriteLine("usage: HelloServer [--port N] [--data folder] [--seed seed.json]"); return 2; }
            }
            var server = await Server.StartAsync(port, data, seed);
            Console.WriteLine($"HelloServer on {server.BaseUrl} (ws://127.0.0.1:{server.Port}/ws), data {server.DataDir}");
            var stop = new TaskCompletionSource();
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.TrySetResult(); });
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
            await stop.Task;
            await server.StopAsync();
            return 0;
        }
    }
}

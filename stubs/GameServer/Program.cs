// Stands in for the backend's start: serves on the address MKNet_Settings names (or the ports given) until stopped.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int http = args.Length > 0 ? int.Parse(args[0]) : SettingsPort() ?? 5180;
            int tcp = args.Length > 1 ? int.Parse(args[1]) : 5181;
            using var server = Server.Start(http, tcp);
            Console.WriteLine($"GameServer: HTTP {server.Url}, realtime 127.0.0.1:{server.Realtime.Port}");
            server.WaitForShutdown();
        }

        // The port of the server address in TorvaRa.Networking/Resources/MKNet_Settings.json, found above the working or program folder.
        static int? SettingsPort()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    var f = Path.Combine(d.FullName, "TorvaRa.Networking", "Resources", "MKNet_Settings.json");
                    if (!File.Exists(f)) continue;
                    var server = JObject.Parse(File.ReadAllText(f))["server"];
                    foreach (var key in new[] { "staging", "production", "localhost" })
                        if (Uri.TryCreate((string)server?[key], UriKind.Absolute, out var uri)) return uri.Port;
                    return null;
                }
            return null;
        }
    }
}

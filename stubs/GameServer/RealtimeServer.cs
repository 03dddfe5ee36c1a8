// Stands in for the game's realtime server: MKNetTcpClient's line protocol (handshake echo, rooms, PING/PONG) on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class RealtimeServer : IDisposable
    {
        const string CommandTypeName = "RealtimeMessageCommand";
        const string DefaultCommandType = "FenriDor.RealtimeMessages.RealtimeMessageCommand, TorvaRa.Networking";

        class Conn { public TcpClient Tcp; public StreamWriter Out; public string UserId, Echoed, Room, CommandType = DefaultCommandType; }

        readonly TcpListener listener;
        readonly List<Conn> conns = new List<Conn>();
        readonly Timer pinger;

        // Room name (the JOIN command's data) -> user ids in it; user id -> PONGs received.
        public readonly Dictionary<string, HashSet<string>> Rooms = new Dictionary<string, HashSet<string>>();
        public readonly Dictionary<string, int> Pongs = new Dictionary<string, int>();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public RealtimeServer(int port, TimeSpan pingEvery)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = AcceptLoop();
            if (pingEvery > TimeSpan.Zero)
                pinger = new Timer(_ => { foreach (var id in ConnectedUsers()) SendPing(id); }, null, pingEvery, pingEvery);
        }

        public string[] ConnectedUsers() { lock (conns) return conns.Select(c => c.UserId).Where(id => id != null).Distinct().ToArray(); }

        public string[] Members(string room) { lock (conns) return Rooms.TryGetValue(room, out var m) ? m.ToArray() : new string[0]; }

        public bool SendPing(string userId)
        {
            lock (conns)
            {
                var targets = conns.Where(c => c.UserId == userId).ToList();
                foreach (var c in targets)
                    Write(c, new JObject { ["$type"] = c.CommandType, ["command"] = "PING", ["data"] = null, ["userId"] = null });
                return targets.Count > 0;
            }
        }

        async Task AcceptLoop()
        {
            try
            {
                while (true) _ = Serve(new Conn { Tcp = await listener.AcceptTcpClientAsync() });
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
        }

        async Task Serve(Conn c)
        {
            var stream = c.Tcp.GetStream();
            c.Out = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
            lock (conns) conns.Add(c);
            try
            {
                using var reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = await reader.ReadLineAsync()) != null && Handle(c, line)) { }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            finally
            {
                lock (conns) { conns.Remove(c); Leave(c); }
                c.Tcp.Close();
            }
        }

        // Returns false when the client says DISCONNECT.
        bool Handle(Conn c, string line)
        {
            JObject m;
            try { m = JObject.Parse(line); } catch (JsonException) { return true; }
            string type = (string)m["$type"], id = (string)m["userId"];
            lock (conns)
            {
                // PINGs carry the client's own naming: its type's namespace and assembly, with the command type's name.
                int comma = type?.IndexOf(',') ?? -1;
                if (comma > 0) c.CommandType = type.Substring(0, type.LastIndexOf('.', comma) + 1) + CommandTypeName + type.Substring(comma);
                if (!string.IsNullOrEmpty(id))
                {
                    c.UserId = id;
                    if (id != c.Echoed) { Write(c, new JObject { ["userId"] = id }); c.Echoed = id; }
                }
                switch ((string)m["command"])
                {
                    case "JOIN":
                        Leave(c);
                        c.Room = (string)m["data"];
                        if (c.Room != null)
                        {
                            if (!Rooms.TryGetValue(c.Room, out var members)) Rooms[c.Room] = members = new HashSet<string>();
                            members.Add(c.UserId ?? "");
                        }
                        break;
                    case "LEAVE": Leave(c); break;
                    case "PONG": Pongs[id ?? ""] = Pongs.GetValueOrDefault(id ?? "") + 1; break;
                    case "DISCONNECT": return false;
                }
            }
            return true;
        }

        void Leave(Conn c)
        {
            if (c.Room != null && Rooms.TryGetValue(c.Room, out var members))
            {
                members.Remove(c.UserId ?? "");
                if (members.Count == 0) Rooms.Remove(c.Room);
            }
            c.Room = null;
        }

        static void Write(Conn c, JObject message)
        {
            try { c.Out.WriteLine(message.ToString(Formatting.None)); } catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        public void Dispose()
        {
            pinger?.Dispose();
            listener.Stop();
            lock (conns) foreach (var c in conns) c.Tcp.Close();
        }
    }
}

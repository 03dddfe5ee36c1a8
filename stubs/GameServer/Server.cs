// Stands in for the game's backend: MKNet's HTTP endpoints with their state kept in memory, plus the realtime server.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using N = GameServer.Names;

namespace GameServer
{
    public class User { public string UserId; public string Name; }
    public class UserData
    {
        public int Version;
        public Dictionary<string, int> Integers = new Dictionary<string, int>();
        public Dictionary<string, float> Floats = new Dictionary<string, float>();
        public Dictionary<string, string> Strings = new Dictionary<string, string>();
    }
    public class Notification { public int Id; public string Json; }
    public class EmailRecord { public string Email, FirstName, LastName, Code, UserId; public bool Verified; }
    public class Ticket { public string UserId, Email, Message; public bool Open = true; }
    public class ContentCode { public string Json; public int Uses; public HashSet<string> RedeemedBy = new HashSet<string>(); }

    public sealed class Server : IDisposable
    {
        class Refused : Exception { public readonly int Status; public Refused(string m, int status = 400) : base(m) { Status = status; } }

        public readonly object Gate = new object();
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<(int type, string id), string> Identifiers = new Dictionary<(int, string), string>();
        public readonly Dictionary<string, UserData> Data = new Dictionary<string, UserData>();
        public readonly Dictionary<string, List<Notification>> Notifications = new Dictionary<string, List<Notification>>();
        public readonly Dictionary<string, EmailRecord> Emails = new Dictionary<string, EmailRecord>();
        public readonly List<Ticket> Tickets = new List<Ticket>();
        public readonly Dictionary<string, ContentCode> Codes = new Dictionary<string, ContentCode>();
        public readonly List<string> Receipts = new List<string>();
        public int TicketLimit = 3;
        public bool ReceiptsValid;
        public JObject ConfigFile, Manifest;
        public string Url { get; private set; }
        public int HttpPort => new Uri(Url).Port;
        public RealtimeServer Realtime { get; private set; }

        readonly string dataDir;
        WebApplication app;
        int nextNotificationId;

        Server(string dataDir)
        {
            this.dataDir = dataDir;
            ConfigFile = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "config.json")));
            Manifest = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "assetbundles", "manifest.json")));
            foreach (var p in JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "contentcodes.json"))).Properties())
                Codes[p.Name.ToUpperInvariant()] = new ContentCode { Json = Str(p.Value, N.Json), Uses = Int(p.Value, "uses") };
        }

        public static Server Start(int httpPort = 5180, int tcpPort = 5181, string dataDir = null, int pingSeconds = 30)
        {
            var s = new Server(dataDir ?? Path.Combine(AppContext.BaseDirectory, "Data"));
            var b = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            b.Logging.ClearProviders();
            b.WebHost.UseUrls($"http://127.0.0.1:{httpPort}");
            s.app = b.Build();
            s.app.Run(ctx => s.Handle(ctx));
            s.app.StartAsync().GetAwaiter().GetResult();
            s.Url = s.app.Urls.First();
            s.Realtime = new RealtimeServer(tcpPort, TimeSpan.FromSeconds(pingSeconds));
            return s;
        }

        public void Stop()
        {
            Realtime?.Dispose();
            app?.StopAsync().GetAwaiter().GetResult();
            app?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            app = null;
        }

        public void Dispose() => Stop();

        // Until Ctrl+C or SIGTERM.
        public void WaitForShutdown() => app.WaitForShutdown();

        async Task Handle(HttpContext ctx)
        {
            var segs = (ctx.Request.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            string path = string.Join('/', segs).ToLowerInvariant();
            if (HttpMethods.IsGet(ctx.Request.Method) && segs.Length >= 3 && path.StartsWith("assetbundles/"))
            {
                // /assetbundles/v-{buildVersion}/{platform}/{bundle}: one copy serves every platform.
                string file = Path.Combine(dataDir, "assetbundles", Path.GetFileName(segs[1]), Path.GetFileName(segs[^1]));
                ctx.Response.StatusCode = File.Exists(file) ? 200 : 404;
                if (File.Exists(file)) await ctx.Response.Body.WriteAsync(File.ReadAllBytes(file));
                return;
            }

            var ms = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(ms);
            byte[] raw = ms.ToArray();
            if (raw.Length > 1 && raw[0] == 0x1F && raw[1] == 0x8B)
            {
                var unzipped = new MemoryStream();
                using (var gz = new GZipStream(new MemoryStream(raw), CompressionMode.Decompress)) gz.CopyTo(unzipped);
                raw = unzipped.ToArray();
            }

            string uid = ctx.Request.Headers["UserId"].ToString();
            JObject reply;
            try
            {
                var text = Encoding.UTF8.GetString(raw);
                var body = (string.IsNullOrWhiteSpace(text) ? null : Get(JObject.Parse(text), N.Body) as JObject) ?? new JObject();
                string data;
                lock (Gate) data = Dispatch(path, body, uid == "" ? null : uid);
                reply = new JObject { ["serverTimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["responseData"] = data };
            }
            catch (Exception e) when (e is Refused || e is JsonException)
            {
                ctx.Response.StatusCode = (e as Refused)?.Status ?? 400;
                reply = new JObject { ["Message"] = e is Refused ? e.Message : "Malformed request." };
            }

            byte[] outBytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            if (ctx.Request.Headers.AcceptEncoding.ToString().Contains("gzip"))
            {
                var zipped = new MemoryStream();
                using (var gz = new GZipStream(zipped, CompressionLevel.Fastest, true)) gz.Write(outBytes);
                outBytes = zipped.ToArray();
            }
            ctx.Response.ContentType = "application/json";
            await ctx.Response.Body.WriteAsync(outBytes);
        }

        string Dispatch(string endpoint, JObject b, string uid)
        {
            switch (endpoint)
            {
                case "connect": return null;
                case "config": return Versioned(ConfigFile, b, new JObject { [N.Version] = ConfigFile[N.Version], [N.Config] = ConfigFile[N.Config].ToString(Formatting.None) });
                case "assetbundle": return Versioned(Manifest, b, Manifest);
                case "users": return UsersRequest(b);
                case "userdata": return Is(b, N.UserDataChanges, N.Changes) ? SaveData(b, Known(uid)) : LoadData(Known(uid));
                case "contentcode": return Redeem(Str(b, N.ContentCode)?.ToUpperInvariant(), uid);
                case "support": return Support(b, Known(uid));
                case "usernotification":
                    if (Is(b, N.PostNotification, N.Notifications)) return PostNotifications(b);
                    if (Is(b, N.RemoveNotifications, N.NotificationIds)) return RemoveNotifications(b, Known(uid));
                    return GetNotifications(b, Known(uid));
                case "emailregistration":
                    if (Is(b, N.RegisterEmail, N.SendVerification)) return RegisterEmail(b, uid);
                    if (Is(b, N.EmailVerify, N.VerificationCode)) return VerifyEmail(b);
                    return EmailStatus(Str(b, N.Email));
                case "validation":
                    Receipts.Add(Str(b, N.Receipt));
                    return Obj(N.Result, ReceiptsValid && !string.IsNullOrEmpty(Str(b, N.Receipt)) ? N.Valid : N.Invalid);
                default: throw new Refused("Unknown endpoint.", 404);
            }
        }

        // A client that already holds the current version gets that bare version back.
        static string Versioned(JObject file, JObject b, JObject full) =>
            (Get(b, N.RequestVersion) ?? Get(b, N.Version))?.Value<int>() == Int(file, N.Version) ? Int(file, N.Version).ToString() : full.ToString(Formatting.None);

        string Known(string uid) => uid != null && Users.ContainsKey(uid) ? uid : throw new Refused("Unknown user.");

        #region users
        string UsersRequest(JObject b)
        {
            if (Is(b, N.UserIdLink, null) || (TypeOf(b) == null && Get(b, N.Action) == null))
            {
                var list = b.Properties().Select(p => V(p.Value)).OfType<JArray>().FirstOrDefault() ?? new JArray();
                return new JArray(list.OfType<JObject>().Select(i => new JObject
                {
                    [N.IdType] = Int(i, N.IdType), [N.Id] = Str(i, N.Id), [N.UserId] = Find(Int(i, N.IdType), Str(i, N.Id))?.UserId
                })).ToString(Formatting.None);
            }

            var idn = Get(b, N.Identifier) as JObject;
            var key = (Int(idn, N.IdType), Str(idn, N.Id));
            string owner = Str(idn, N.UserId), holder = Identifiers.GetValueOrDefault(key);
            bool ok;
            switch (Int(b, N.Action))
            {
                case N.Existing:
                    return UserJson(Find(key.Item1, key.Item2));
                case N.Create:
                    var u = new User { UserId = Guid.NewGuid().ToString("N"), Name = "" };
                    Users[u.UserId] = u;
                    if (key.Item2 != null) Identifiers[key] = u.UserId;
                    return UserJson(u);
                case N.Assign:
                    ok = owner != null && Users.ContainsKey(owner) && key.Item2 != null && (holder == null || holder == owner);
                    if (ok) Identifiers[key] = owner;
                    break;
                case N.Reassign:
                    ok = owner != null && Users.ContainsKey(owner) && key.Item2 != null;
                    if (ok) Identifiers[key] = owner;
                    break;
                case N.Disconnect:
                    ok = holder != null && holder == owner && Identifiers.Remove(key);
                    break;
                case N.Sync:
                    var user = Get(b, N.User) as JObject;
                    ok = Users.TryGetValue(Str(user, N.UserId) ?? "", out var found);
                    if (ok) found.Name = Str(user, N.Name);
                    break;
                default: throw new Refused("Unknown action.");
            }
            return ok ? "true" : "false";
        }

        User Find(int type, string id) =>
            id == null ? null : type == N.MKNetId ? Users.GetValueOrDefault(id) : Identifiers.TryGetValue((type, id), out var uid) ? Users.GetValueOrDefault(uid) : null;

        static string UserJson(User u) => u == null ? "null" : new JObject { [N.UserId] = u.UserId, [N.Name] = u.Name }.ToString(Formatting.None);
        #endregion

        #region user data
        string LoadData(string uid)
        {
            var d = Data.GetValueOrDefault(uid);
            return DataReply(d?.Version ?? 0, d);
        }

        string SaveData(JObject b, string uid)
        {
            var d = Data.GetValueOrDefault(uid);
            bool full = Get(b, N.FullReplace)?.Value<bool>() ?? false;
            // A save built on another version than the stored one is a conflict: the stored data goes back.
            if (d != null && !full && Int(b, N.ClientVersion) != d.Version) return DataReply(d.Version, d);
            if (d == null) Data[uid] = d = new UserData();
            if (full) { d.Integers.Clear(); d.Floats.Clear(); d.Strings.Clear(); }
            foreach (var k in (V(Get(b, N.DeleteKeys)) as JArray ?? new JArray()).Select(t => (string)t))
            {
                d.Integers.Remove(k); d.Floats.Remove(k); d.Strings.Remove(k);
            }
            var changes = Get(b, N.Changes) as JObject;
            foreach (var p in Props(Get(changes, N.Integers))) d.Integers[p.Name] = p.Value.Value<int>();
            foreach (var p in Props(Get(changes, N.Floats))) d.Floats[p.Name] = p.Value.Value<float>();
            foreach (var p in Props(Get(changes, N.Strings))) d.Strings[p.Name] = p.Value.Type == JTokenType.Null ? null : p.Value.ToString();
            d.Version++;
            return DataReply(d.Version, null);
        }

        static string DataReply(int version, UserData d) => new JObject
        {
            [N.ServerVersion] = version,
            [N.ServerData] = d == null ? null : new JObject
            {
                [N.Integers] = JObject.FromObject(d.Integers), [N.Floats] = JObject.FromObject(d.Floats), [N.Strings] = JObject.FromObject(d.Strings)
            }
        }.ToString(Formatting.None);
        #endregion

        #region content codes, support, notifications, email
        string Redeem(string code, string uid)
        {
            if (code == null || !Codes.TryGetValue(code, out var c)) throw new Refused("Unable to locate matching code on server.");
            if (uid == null || !Users.ContainsKey(uid) || c.RedeemedBy.Contains(uid)) throw new Refused("UserID not eligible to redeem this code.");
            if (c.Uses <= 0) throw new Refused("This code has no more uses remaining.");
            c.Uses--;
            c.RedeemedBy.Add(uid);
            return Obj(N.Json, c.Json);
        }

        string Support(JObject b, string uid)
        {
            if (Tickets.Count(t => t.UserId == uid && t.Open) >= TicketLimit) throw new Refused("Open support ticket limit reached.");
            Tickets.Add(new Ticket { UserId = uid, Email = Str(b, N.Email), Message = Str(b, N.Message) });
            return null;
        }

        string PostNotifications(JObject b)
        {
            var posts = (V(Get(b, N.Notifications)) as JArray ?? new JArray()).OfType<JObject>().ToList();
            // targetUser is an MKIdentifier: its userId, else the user its type and id name.
            var targets = posts.Select(n => Get(n, N.TargetUser) is JObject o ? Str(o, N.UserId) ?? Find(Int(o, N.IdType), Str(o, N.Id))?.UserId : Str(n, N.TargetUser)).ToList();
            if (posts.Count == 0 || targets.Any(t => t == null || !Users.ContainsKey(t))) throw new Refused("Unknown target user.");
            for (int i = 0; i < posts.Count; i++)
            {
                if (!Notifications.TryGetValue(targets[i], out var list)) Notifications[targets[i]] = list = new List<Notification>();
                list.Add(new Notification { Id = ++nextNotificationId, Json = Str(posts[i], N.Json) });
            }
            return null;
        }

        string GetNotifications(JObject b, string uid)
        {
            var list = Notifications.GetValueOrDefault(uid) ?? new List<Notification>();
            var reply = new JArray(list.Select(n => new JObject { [N.Id] = n.Id, [N.Json] = n.Json })).ToString(Formatting.None);
            if (Get(b, N.RemoveOnGet)?.Value<bool>() == true) list.Clear();
            return reply;
        }

        string RemoveNotifications(JObject b, string uid)
        {
            var ids = (V(Get(b, N.NotificationIds)) as JArray ?? new JArray()).Select(t => (int)t).ToHashSet();
            Notifications.GetValueOrDefault(uid)?.RemoveAll(n => ids.Contains(n.Id));
            return null;
        }

        string RegisterEmail(JObject b, string uid)
        {
            string email = Str(b, N.Email)?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(email) || !email.Contains('@')) throw new Refused("Invalid email.");
            var old = Emails.GetValueOrDefault(email);
            Emails[email] = new EmailRecord
            {
                Email = email, FirstName = Str(b, N.FirstName), LastName = Str(b, N.LastName), UserId = uid,
                Code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(), Verified = old?.Verified ?? false
            };
            // The mail the backend would send: the code shows on the console, where a user can read it.
            Console.WriteLine($"GameServer: verification code for {email}: {Emails[email].Code}");
            return null;
        }

        string VerifyEmail(JObject b)
        {
            var r = Emails.GetValueOrDefault(Str(b, N.Email)?.Trim().ToLowerInvariant() ?? "");
            if (r == null || r.Code != Str(b, N.VerificationCode)?.Trim()) throw new Refused("Invalid verification code.");
            r.Verified = true;
            return null;
        }

        string EmailStatus(string email)
        {
            var r = Emails.GetValueOrDefault(email?.Trim().ToLowerInvariant() ?? "");
            return (r == null ? N.EmailNotRegistered : r.Verified ? N.EmailVerified : N.EmailUnverified).ToString();
        }
        #endregion

        #region lenient JSON reading
        static string TypeOf(JObject o)
        {
            string t = (string)o?["$type"];
            if (t == null) return null;
            t = t.Split(',')[0];
            return t.Substring(Math.Max(t.LastIndexOf('.'), t.LastIndexOf('+')) + 1);
        }

        // Tells a request by its $type; a body without one by a field only that request carries.
        static bool Is(JObject b, string type, string field) => TypeOf(b) is string t ? t == type : field != null && Get(b, field) != null;
        static JToken V(JToken t) => t is JObject o && o["$values"] is JToken v ? v : t;
        static JToken Get(JToken o, string name) => o is JObject j && j.GetValue(name, StringComparison.OrdinalIgnoreCase) is JToken t && t.Type != JTokenType.Null ? V(t) : null;
        static string Str(JToken o, string name) => Get(o, name)?.ToString();
        static int Int(JToken o, string name) => Get(o, name)?.Value<int>() ?? 0;
        static IEnumerable<JProperty> Props(JToken t) => (t as JObject)?.Properties().Where(p => p.Name != "$type") ?? Enumerable.Empty<JProperty>();
        static string Obj(string name, JToken value) => new JObject { [name] = value }.ToString(Formatting.None);
        #endregion
    }
}

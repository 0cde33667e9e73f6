// Stand-in for Hello's backend server: hosting, HTTP files, upload and the WebSocket at /ws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace HelloServer
{
    public class Connection
    {
        public WebSocket Socket;
        public User User;   // null until a login succeeds
        readonly SemaphoreSlim _SendLock = new SemaphoreSlim(1, 1);

        public async Task SendAsync(JsonObject msg)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(msg.ToJsonString(Server.JsonOut));
            await _SendLock.WaitAsync();
            try
            {
                if (Socket.State == WebSocketState.Open)
                    await Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (WebSocketException) { }
            finally { _SendLock.Release(); }
        }
    }

    // No console lifetime: the host of the tests or Program decides when to stop.
    class QuietLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken ct) => Task.CompletedTask;
        public Task StopAsync(CancellationToken ct) => Task.CompletedTask;
    }

    public class Server
    {
        public static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // The data/ folder beside the project (version files, bundles, images).
        public static string DefaultDataDir
        {
            get
            {
                var dir = typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                    .FirstOrDefault(a => a.Key == "HelloServerDir")?.Value;
                return Path.Combine(dir ?? Directory.GetCurrentDirectory(), "data");
            }
        }

        public string BaseUrl { get; private set; }
        public int Port { get; private set; }
        public string DataDir { get; private set; }
        public Store Store { get; private set; }
        public Action<string> Log = Console.WriteLine;

        WebApplication _App;
        Handlers _Handlers;
        readonly Dictionary<string, Connection> _Online = new Dictionary<string, Connection>();   // user id -> its latest connection

        // port 0 picks a free port; seedFile null uses the built-in seed.json.
        public static async Task<Server> StartAsync(int port, string dataDir, string seedFile = null)
        {
            var s = new Server { DataDir = Path.GetFullPath(dataDir ?? DefaultDataDir), Store = Store.Load(seedFile) };
            s._Handlers = new Handlers(s);
            Directory.CreateDirectory(s.DataDir);
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            s._App = builder.Build();
            s._App.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromSeconds(30) });
            s._App.Run(s.HandleAsync);
            await s._App.StartAsync();
            var addr = s._App.Services.GetService(typeof(IServer)) is IServer srv
                ? srv.Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault() : null;
            s.Port = addr != null ? new Uri(addr).Port : port;
            s.BaseUrl = "http://127.0.0.1:" + s.Port;
            return s;
        }

        public async Task StopAsync()
        {
            await _App.StopAsync();
            await _App.DisposeAsync();
        }

        // Test hook, never reachable over the network: the billing service reports the order paid.
        public bool MarkOrderPaid(string orderId)
        {
            Connection conn;
            lock (Store)
            {
                var o = Store.FindOrder(orderId);
                var u = o == null ? null : Store.FindUserById(o.UserId);
                if (u == null) return false;
                o.Paid = true;
                u.Books.Add(o.BookId);
                _Online.TryGetValue(u.Id, out conn);
            }
            conn?.SendAsync(Handlers.Reply(60003, 0, "支付成功", new JsonObject { ["orderId"] = orderId }));
            return true;
        }

        // Records the login of conn; returns the older connection of the same user, to be kicked.
        internal Connection SetOnline(Connection conn, User u)
        {
            if (conn.User != null && conn.User != u && _Online.TryGetValue(conn.User.Id, out var mine) && mine == conn)
                _Online.Remove(conn.User.Id);
            conn.User = u;
            _Online.TryGetValue(u.Id, out var old);
            _Online[u.Id] = conn;
            if (old == null || old == conn) return null;
            old.User = null;
            return old;
        }

        async Task HandleAsync(HttpContext ctx)
        {
            var path = ctx.Request.Path.Value ?? "/";
            if (path == "/ws")
            {
                if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
                await RunSocketAsync(await ctx.WebSockets.AcceptWebSocketAsync());
                return;
            }
            if (HttpMethods.IsPost(ctx.Request.Method) && path.TrimEnd('/') == "/upload/UserInfo/Avatar")
            {
                await UploadAsync(ctx);
                return;
            }
            if (!HttpMethods.IsGet(ctx.Request.Method) && !HttpMethods.IsHead(ctx.Request.Method))
            {
                ctx.Response.StatusCode = 405;
                return;
            }
            var file = Path.GetFullPath(Path.Combine(DataDir, path.TrimStart('/')));
            if (!file.StartsWith(DataDir + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                ctx.Response.StatusCode = 404;
                Log($"GET {path} 404");
                return;
            }
            ctx.Response.ContentType = ContentType(file);
            ctx.Response.ContentLength = new FileInfo(file).Length;
            if (HttpMethods.IsGet(ctx.Request.Method)) await ctx.Response.SendFileAsync(file);
            Log($"GET {path} 200");
        }

        static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".version": case ".txt": return "text/plain; charset=utf-8";
                case ".json": return "application/json";
                case ".mp4": return "video/mp4";
                default: return "application/octet-stream";
            }
        }

        async Task UploadAsync(HttpContext ctx)
        {
            IFormFile f = null;
            if (ctx.Request.HasFormContentType) f = (await ctx.Request.ReadFormAsync()).Files.GetFile("file");
            var name = f == null ? "" : Path.GetFileName(f.FileName ?? "");
            if (name == "" || name == "." || name == "..")
            {
                ctx.Response.StatusCode = 400;
                await ctx.Response.WriteAsync(Handlers.Reply(0, 1, "没有上传文件", "").ToJsonString(JsonOut));
                Log("POST upload 400");
                return;
            }
            var dir = Path.Combine(DataDir, "UserInfo", "Avatar");
            Directory.CreateDirectory(dir);
            using (var fs = File.Create(Path.Combine(dir, name))) await f.CopyToAsync(fs);
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(Handlers.Reply(0, 0, "上传成功", new JsonObject { ["url"] = "/UserInfo/Avatar/" + name }).ToJsonString(JsonOut));
            Log($"POST upload /UserInfo/Avatar/{name} 200");
        }

        async Task RunSocketAsync(WebSocket ws)
        {
            var conn = new Connection { Socket = ws };
            var buf = new byte[64 * 1024];
            var msg = new MemoryStream();
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    var r = await ws.ReceiveAsync(buf, CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    msg.Write(buf, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    var text = r.MessageType == WebSocketMessageType.Text ? Encoding.UTF8.GetString(msg.ToArray()) : null;
                    msg.SetLength(0);
                    if (text == null || text.Trim() == "heart") continue;
                    JsonObject req;
                    try { req = JsonNode.Parse(text) as JsonObject; } catch (JsonException) { continue; }
                    if (req == null) continue;
                    var pushes = new List<(Connection, JsonObject)>();
                    JsonObject reply;
                    lock (Store) reply = _Handlers.Handle(conn, req, pushes);
                    if (reply == null) continue;
                    Log($"ws {reply["code"]} {(conn.User?.Username ?? "-")} -> {reply["resp_code"]} {reply["resp_msg"]}");
                    await conn.SendAsync(reply);
                    foreach (var (c, m) in pushes) await c.SendAsync(m);
                }
                if (ws.State == WebSocketState.CloseReceived)
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (WebSocketException) { }
            catch (OperationCanceledException) { }
            finally
            {
                lock (Store)
                    if (conn.User != null && _Online.TryGetValue(conn.User.Id, out var c) && c == conn) _Online.Remove(conn.User.Id);
            }
        }
    }
}

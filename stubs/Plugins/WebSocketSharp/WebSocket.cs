// Stand-in for websocket-sharp's client WebSocket over System.Net.WebSockets.ClientWebSocket; events are raised on background threads as websocket-sharp does.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebSocketSharp
{
    public enum WebSocketState : ushort { Connecting = 0, Open = 1, Closing = 2, Closed = 3 }

    public class MessageEventArgs : EventArgs
    {
        internal MessageEventArgs(byte[] raw) { RawData = raw; }
        public byte[] RawData { get; }
        public string Data => Encoding.UTF8.GetString(RawData);
    }

    public class ErrorEventArgs : EventArgs
    {
        internal ErrorEventArgs(string message, Exception exception) { Message = message; Exception = exception; }
        public string Message { get; }
        public Exception Exception { get; }
    }

    public class CloseEventArgs : EventArgs
    {
        internal CloseEventArgs(ushort code, string reason) { Code = code; Reason = reason; }
        public ushort Code { get; }
        public string Reason { get; }
    }

    public class WebSocket
    {
        readonly Uri _Url;
        readonly string[] _Protocols;
        readonly object _Lock = new object();
        readonly SemaphoreSlim _SendLock = new SemaphoreSlim(1, 1);
        ClientWebSocket _Ws;
        CancellationTokenSource _Cts;
        Task _Session = Task.CompletedTask;
        volatile WebSocketState _State = WebSocketState.Connecting;
        bool _Busy, _Closing;

        public event EventHandler OnOpen;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<ErrorEventArgs> OnError;
        public event EventHandler<CloseEventArgs> OnClose;

        public WebSocket(string url, params string[] protocols)
        {
            _Url = new Uri(url ?? throw new ArgumentNullException(nameof(url)));
            if (_Url.Scheme != "ws" && _Url.Scheme != "wss") throw new ArgumentException("The scheme part is not 'ws' or 'wss': " + url, nameof(url));
            _Protocols = protocols ?? new string[0];
        }

        public WebSocketState ReadyState => _State;

        // Connects in the background: OnOpen, then OnMessage per message; a failure raises OnError then OnClose, with ReadyState Closed.
        public void ConnectAsync()
        {
            lock (_Lock)
            {
                if (_Busy) return;
                _Busy = true;
                _Closing = false;
                _State = WebSocketState.Connecting;
                var ws = _Ws = new ClientWebSocket();
                ws.Options.Proxy = null;
                foreach (var p in _Protocols) ws.Options.AddSubProtocol(p);
                var token = (_Cts = new CancellationTokenSource()).Token;
                _Session = Task.Run(() => Run(ws, token));
            }
        }

        // Starts the closing handshake in the background; OnClose follows once the server answers (or after 5 s).
        public void CloseAsync()
        {
            ClientWebSocket ws;
            Task session;
            lock (_Lock)
            {
                if (!_Busy) { _State = WebSocketState.Closed; return; }
                if (_Closing) return;
                _Closing = true;
                ws = _Ws;
                session = _Session;
                if (_State != WebSocketState.Open) { _Cts.Cancel(); return; }
                _State = WebSocketState.Closing;
            }
            Task.Run(async () =>
            {
                try { await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false); }
                catch (Exception) { }
                if (await Task.WhenAny(session, Task.Delay(5000)).ConfigureAwait(false) != session) ws.Abort();
            });
        }

        public void Send(string data)
        {
            var ws = _Ws;
            if (_State != WebSocketState.Open) { Error("The current state of the connection is not Open.", null); return; }
            _SendLock.Wait();
            try { ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(data)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult(); }
            catch (Exception e) { Error("An error has occurred in sending data.", e); }
            finally { _SendLock.Release(); }
        }

        async Task Run(ClientWebSocket ws, CancellationToken token)
        {
            try { await ws.ConnectAsync(_Url, token).ConfigureAwait(false); }
            catch (Exception e)
            {
                if (!token.IsCancellationRequested) Error("An exception has occurred while connecting.", e);
                Closed(ws, 1006, "");
                return;
            }
            lock (_Lock) { if (_Closing) { ws.Abort(); } else _State = WebSocketState.Open; }
            if (_State != WebSocketState.Open) { Closed(ws, 1006, ""); return; }
            Raise(() => OnOpen?.Invoke(this, EventArgs.Empty), "OnOpen");

            var buffer = new byte[16384];
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    var r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        _State = WebSocketState.Closing;
                        if (ws.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                            try { await ws.CloseOutputAsync(r.CloseStatus ?? WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false); } catch (Exception) { }
                        Closed(ws, (ushort)(r.CloseStatus ?? (WebSocketCloseStatus)1005), r.CloseStatusDescription ?? "");
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    var args = new MessageEventArgs(message.ToArray());
                    message.SetLength(0);
                    Raise(() => OnMessage?.Invoke(this, args), "OnMessage");
                }
            }
            catch (Exception e)
            {
                if (!_Closing) Error("An exception has occurred while receiving.", e);
                Closed(ws, 1006, "");
            }
        }

        void Closed(ClientWebSocket ws, ushort code, string reason)
        {
            lock (_Lock)
            {
                if (ws != _Ws || !_Busy) return;
                _Busy = false;
                _State = WebSocketState.Closed;
            }
            ws.Dispose();
            Raise(() => OnClose?.Invoke(this, new CloseEventArgs(code, reason)), "OnClose");
        }

        void Error(string message, Exception e)
        {
            try { OnError?.Invoke(this, new ErrorEventArgs(message, e)); }
            catch (Exception) { }
        }

        void Raise(Action a, string name)
        {
            try { a(); }
            catch (Exception e) { Error("An error has occurred during an " + name + " event.", e); }
        }
    }
}

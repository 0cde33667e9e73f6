// Stand-in for UnityEngine.Networking: UnityWebRequest over HttpClient (GET, multipart POST, file:// URLs) with its download handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] _Data;
        public byte[] data => _Data;
        public string text => _Data == null ? null : Encoding.UTF8.GetString(_Data);
        internal virtual void Received(byte[] d) { _Data = d; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _Texture;
        /// <summary>
        /// The readable flag is ignored.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture => _Texture;
        internal override void Received(byte[] d)
        {
            base.Received(d);
            var t = new Texture2D(2, 2);
            _Texture = t.LoadImage(d) ? t : null;
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name; sectionData = data; this.fileName = fileName; this.contentType = contentType;
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here times out after 30 seconds, unlike Unity, whose default timeout of 0
        /// means no limit.
        /// </summary>
        static readonly HttpClient _Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        List<IMultipartFormSection> _Form;
        volatile bool _Done;
        float _Progress;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isDone => _Done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public float downloadProgress => _Progress;
        /// <summary>
        /// Progress is 0 until the result is handed over and then jumps to 1; Unity reports partial
        /// progress as bytes arrive.
        /// </summary>
        public float uploadProgress => _Progress;

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) =>
            new UnityWebRequest(uri) { method = "POST", _Form = multipartFormSections, downloadHandler = new DownloadHandlerBuffer() };

        // The request runs on the thread pool; its result is handed over on the main thread, between frames.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                byte[] body = null; long code = 0; string err = null; bool net = false;
                try
                {
                    if (url.StartsWith("file://"))
                    {
                        var path = new Uri(url).LocalPath;
                        if (File.Exists(path)) { body = File.ReadAllBytes(path); code = 200; }
                        else { net = true; err = "Cannot connect to destination host"; }
                    }
                    else
                    {
                        using var req = new HttpRequestMessage(new HttpMethod(method), url);
                        if (_Form != null)
                        {
                            var content = new MultipartFormDataContent();
                            foreach (var s in _Form)
                            {
                                var part = new ByteArrayContent(s.sectionData);
                                if (s.contentType != null) part.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(s.contentType);
                                if (s.fileName != null) content.Add(part, s.sectionName, s.fileName); else content.Add(part, s.sectionName);
                            }
                            req.Content = content;
                        }
                        using var resp = await _Http.SendAsync(req);
                        code = (long)resp.StatusCode;
                        body = await resp.Content.ReadAsByteArrayAsync();
                        if (code >= 400) err = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e) { net = true; err = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"; }
                Loop.Post(() =>
                {
                    error = err; isNetworkError = net; isHttpError = !net && code >= 400;
                    if (!net && body != null && downloadHandler != null) downloadHandler.Received(body);
                    _Progress = 1;
                    _Done = true;
                    op.isDone = true; op.progress = 1;
                });
            });
            return op;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.ToString());
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture(true) };
    }
}

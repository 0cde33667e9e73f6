// Stand-in for AVPro Video 1.x's MediaPlayer (RenderHeads.Media.AVProVideo): decodes nothing; keeps the URL, play/pause and a position that advances with Time, and reads the duration from the MP4 'mvhd' box.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaControl
    {
        void Play();
        void Stop();
        void Rewind();
        bool IsPlaying();
        float GetCurrentTimeMs();
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPeristentDataFolder }

        public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
        public string m_VideoPath;
        /// <summary>
        /// This stub never reads m_AutoOpen or m_AutoStart, so a path set in the inspector is not
        /// opened at start, unlike AVPro, which opens it when m_AutoOpen is set.
        /// </summary>
        public bool m_AutoOpen = true;
        public bool m_AutoStart = true;

        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseProxy = false });
        bool _Playing;
        float _PositionMs;
        volatile float _DurationMs;
        int _Opened;

        public IMediaControl Control => this;
        public IMediaInfo Info => this;

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoLocation = location;
            m_VideoPath = path;
            _Playing = autoPlay;
            _PositionMs = 0;
            _DurationMs = 0;
            if (string.IsNullOrEmpty(path)) return false;
            int opened = ++_Opened;
            string full = Resolve(location, path);
            Task.Run(async () =>
            {
                float ms = 0;
                try { ms = await ReadDurationMs(full); }
                catch (Exception) { }
                if (opened == _Opened) _DurationMs = ms;
            });
            return true;
        }

        public void Play() => _Playing = true;
        public void Stop() => _Playing = false;
        public void Rewind() => _PositionMs = 0;
        public bool IsPlaying() => _Playing && !(_DurationMs > 0 && _PositionMs >= _DurationMs);
        public float GetCurrentTimeMs() => _PositionMs;
        public float GetDurationMs() => _DurationMs;

        void Update()
        {
            // The position moves by scaled frame time only once the duration is known, so a file
            // whose MP4 header gives no duration stays at zero; AVPro instead reports the time of
            // the frames it actually decodes.
            if (_Playing && _DurationMs > 0) _PositionMs = Math.Min(_PositionMs + Time.deltaTime * 1000, _DurationMs);
        }

        static string Resolve(FileLocation location, string path)
        {
            switch (location)
            {
                case FileLocation.RelativeToProjectFolder: return Path.Combine(Path.GetDirectoryName(Application.dataPath) ?? "", path);
                case FileLocation.RelativeToStreamingAssetsFolder: return Path.Combine(Application.streamingAssetsPath, path);
                case FileLocation.RelativeToDataFolder: return Path.Combine(Application.dataPath, path);
                case FileLocation.RelativeToPeristentDataFolder: return Path.Combine(Application.persistentDataPath, path);
                default: return path;
            }
        }

        static async Task<float> ReadDurationMs(string path)
        {
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                using (var response = await Http.GetAsync(path, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode) return 0;
                    using (var s = await response.Content.ReadAsStreamAsync()) return MvhdDurationMs(s, long.MaxValue);
                }
            }
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = new Uri(path).LocalPath;
            if (!File.Exists(path)) return 0;
            using (var f = File.OpenRead(path)) return MvhdDurationMs(f, f.Length);
        }

        // Walks the MP4 boxes to moov/mvhd and returns duration / timescale in milliseconds (0 if there is none).
        static float MvhdDurationMs(Stream s, long end)
        {
            var r = new BinaryReader(s);
            long pos = 0;
            while (pos + 8 <= end)
            {
                byte[] head = r.ReadBytes(8);
                if (head.Length < 8) return 0;
                long size = BigEndian(head, 0, 4);
                string type = Encoding.ASCII.GetString(head, 4, 4);
                int headLen = 8;
                if (size == 1) { size = BigEndian(r.ReadBytes(8), 0, 8); headLen = 16; }
                else if (size == 0) size = end - pos;
                if (size < headLen) return 0;
                if (type == "moov") { end = pos + size; pos += headLen; continue; }
                if (type == "mvhd")
                {
                    int version = r.ReadByte();
                    r.ReadBytes(3);
                    byte[] b = r.ReadBytes(version == 1 ? 28 : 16);
                    long timescale = BigEndian(b, version == 1 ? 16 : 8, 4);
                    long duration = BigEndian(b, version == 1 ? 20 : 12, version == 1 ? 8 : 4);
                    return timescale > 0 ? (float)(duration * 1000.0 / timescale) : 0;
                }
                Skip(s, size - headLen);
                pos += size;
            }
            return 0;
        }

        static void Skip(Stream s, long n)
        {
            if (s.CanSeek) { s.Seek(n, SeekOrigin.Current); return; }
            var buf = new byte[81920];
            while (n > 0)
            {
                int read = s.Read(buf, 0, (int)Math.Min(buf.Length, n));
                if (read <= 0) throw new EndOfStreamException();
                n -= read;
            }
        }

        static long BigEndian(byte[] b, int offset, int count)
        {
            if (b.Length < offset + count) throw new EndOfStreamException();
            long v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | b[offset + i];
            return v;
        }
    }
}

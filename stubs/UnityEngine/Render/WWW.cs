// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm): real HTTP through HttpClient (file:// read from disk);
// it can be yielded until done, and its results wait for the request to finish. An image's pixels are not decoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields_ = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields_.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        // The fields URL-encoded as name=value pairs joined by '&'.
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var kv in fields_)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Escape(kv.Key)).Append('=').Append(Escape(kv.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        static string Escape(string s)
        {
            // EscapeDataString has a length limit on old runtimes; go in pieces.
            const int chunk = 30000;
            if (s.Length <= chunk) return Uri.EscapeDataString(s);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i += chunk)
            {
                sb.Append(Uri.EscapeDataString(s.Substring(i, Math.Min(chunk, s.Length - i))));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Unity's WWW is IDisposable, and disposing it aborts the request. This stub has no Dispose,
    /// so a using block over it does not compile, and every request runs to its end.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client_ = new HttpClient();

        class Result
        {
            public byte[] bytes = new byte[0];
            public string error;
        }

        readonly Task<Result> task_;

        // GET.
        public WWW(string url)
        {
            this.url = url;
            task_ = Start(url, null, null);
        }

        // POST of the form's fields.
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task_ = Start(url, form.data, form.headers);
        }

        // POST of the bytes, with the given request headers.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task_ = Start(url, postData ?? new byte[0], headers);
        }

        public string url { get; private set; }

        public bool isDone { get { return task_.IsCompleted; } }

        public override bool keepWaiting { get { return !isDone; } }

        // null when the request succeeded; else a message (for HTTP, the status code and reason).
        public string error { get { return Wait().error; } }

        public byte[] bytes { get { return Wait().bytes; } }

        public string text
        {
            get
            {
                byte[] b = Wait().bytes;
                // A UTF-8 byte order mark is not part of the text.
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8.GetString(b);
            }
        }

        // The downloaded PNG or JPEG as a texture of its size (blank pixels); other data gives 8x8, as Unity's
        // question-mark texture.
        public Texture2D texture
        {
            get
            {
                byte[] b = Wait().bytes;
                int width = 8, height = 8;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    width = BigEndian(b, 16) << 16 | BigEndian(b, 18);
                    height = BigEndian(b, 20) << 16 | BigEndian(b, 22);
                }
                else if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
                {
                    // The frame header (SOF0..SOF15 but DHT, JPG and DAC) holds the height, then the width.
                    for (int i = 2; i + 8 < b.Length && b[i] == 0xFF; i += 2 + BigEndian(b, i + 2))
                    {
                        int marker = b[i + 1];
                        if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        {
                            height = BigEndian(b, i + 5);
                            width = BigEndian(b, i + 7);
                            break;
                        }
                    }
                }
                return new Texture2D(width, height, TextureFormat.RGBA32, false, false);
            }
        }

        static int BigEndian(byte[] b, int i)
        {
            return b[i] << 8 | b[i + 1];
        }

        Result Wait()
        {
            return task_.GetAwaiter().GetResult();
        }

        static Task<Result> Start(string url, byte[] postData, Dictionary<string, string> headers)
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return Task.Run(() => ReadFile(url));
            }
            return Task.Run(() => Send(url, postData, headers));
        }

        static Result ReadFile(string url)
        {
            var r = new Result();
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            while (path.StartsWith("//")) path = path.Substring(1);
            // "file:///C:/x" on Windows.
            if (path.Length >= 3 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            try
            {
                r.bytes = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                r.error = "Couldn't open file " + path;
            }
            return r;
        }

        static async Task<Result> Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var r = new Result();
            try
            {
                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                {
                    var content = new ByteArrayContent(postData);
                    if (headers != null)
                    {
                        foreach (var kv in headers)
                        {
                            if (!content.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                            {
                                request.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                            }
                        }
                    }
                    request.Content = content;
                }
                using (HttpResponseMessage response = await client_.SendAsync(request).ConfigureAwait(false))
                {
                    r.bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        r.error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                r.error = inner.Message;
            }
            return r;
        }
    }
}

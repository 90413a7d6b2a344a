// Stand-in for Unity's engine (UnityEngine.Networking): UnityWebRequest, handing on to HttpClient. The game
// server's placeholder hosts are redirected (UnityWebRequest.HostOverrides, filled from env GAME_SERVER_URL or
// RedirectGameServer) to a local server; loopback URLs go through as they are; every other host fails at once
// as a network error (no network here). Completion is posted to the frame loop, so callbacks run on the main thread.
// DownloadHandlerAssetBundle fills a bundle from a JSON list of assets (see there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        /// <summary>Placeholder base URL (scheme://host[:port]) -> real base URL, e.g.
        /// "https://server.example" -> "http://127.0.0.1:5000".</summary>
        public static readonly Dictionary<string, string> HostOverrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The game server's placeholder hosts (game server, dev server, receipt verifier).</summary>
        public static readonly string[] GameServerHosts = { "https://server.example", "https://dev-server.example", "https://iap-verifier.example" };

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        byte[] body;
        UnityWebRequestAsyncOperation operation;

        static UnityWebRequest()
        {
            var server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (!string.IsNullOrEmpty(server))
            {
                RedirectGameServer(server);
            }
        }

        UnityWebRequest(string url, string method, byte[] body, string contentType)
        {
            this.url = url;
            this.method = method;
            this.body = body;
            downloadHandler = new DownloadHandlerBuffer();
            if (contentType != null)
            {
                requestHeaders["Content-Type"] = contentType;
            }
        }

        /// <summary>Points all the game server's placeholder hosts at baseUrl (e.g. http://127.0.0.1:5000).</summary>
        public static void RedirectGameServer(string baseUrl)
        {
            foreach (var host in GameServerHosts)
            {
                HostOverrides[host] = baseUrl;
            }
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, null, null);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, bodyData, null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST, formData.data, "application/x-www-form-urlencoded");
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, null, null);
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            }
            operation = new UnityWebRequestAsyncOperation();
            var target = Redirect(url);
            if (target == null)
            {
                Engine.Post(() => Finish(0, null, "Cannot resolve destination host"));
                return operation;
            }
            var request = new HttpRequestMessage(new HttpMethod(method), target);
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
            }
            foreach (var header in requestHeaders)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            var seconds = timeout > 0 ? timeout : 60;
            Engine.BeginBackgroundWork();
            Task.Run(async () =>
            {
                try
                {
                    using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
                    using (var response = await client.SendAsync(request, cancel.Token))
                    {
                        var data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        var code = (int)response.StatusCode;
                        var httpError = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                        Engine.Post(() => Finish(code, data, httpError));
                    }
                }
                catch (OperationCanceledException)
                {
                    Engine.Post(() => Finish(0, null, "Request timeout"));
                }
                catch (Exception)
                {
                    Engine.Post(() => Finish(0, null, "Cannot connect to destination host"));
                }
                finally
                {
                    request.Dispose();
                    Engine.EndBackgroundWork();
                }
            });
            return operation;
        }

        static string Redirect(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }
            var authority = uri.GetLeftPart(UriPartial.Authority);
            foreach (var entry in HostOverrides)
            {
                if (string.Equals(entry.Key.TrimEnd('/'), authority, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Value.TrimEnd('/') + uri.PathAndQuery;
                }
            }
            return uri.IsLoopback && (uri.Scheme == "http" || uri.Scheme == "https") ? url : null;
        }

        // On the main thread: fills in the result and completes the operation.
        void Finish(long code, byte[] data, string errorText)
        {
            responseCode = code;
            isNetworkError = code == 0;
            isHttpError = code >= 400;
            error = errorText;
            (downloadHandler as DownloadHandlerBuffer)?.SetData(data);
            isDone = true;
            operation.Complete();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        internal byte[] received = new byte[0];

        public byte[] data => received;
        public string text => Encoding.UTF8.GetString(received);
    }

    /// <summary>A downloaded asset bundle, named after the file it came from. No real bundle format is read: a file
    /// holding JSON {"assets": [...]}, each asset in the shape of a Resources asset file with its "name", fills the
    /// bundle; any other file gives an empty bundle.</summary>
    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var data = www.downloadHandler.data;
            if (data.Length == 0)
            {
                return null;
            }
            var bundle = new AssetBundle { name = System.IO.Path.GetFileNameWithoutExtension(new Uri(www.url).AbsolutePath) };
            try
            {
                using (var document = JsonDocument.Parse(data))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty("assets", out var assets))
                    {
                        foreach (var asset in assets.EnumerateArray())
                        {
                            bundle.assets.Add(Resources.ReadAsset(asset, bundle.name));
                        }
                    }
                }
            }
            catch (JsonException)
            {
            }
            return bundle;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        internal void SetData(byte[] data)
        {
            received = data ?? new byte[0];
        }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for Unity's WWWForm: fields sent url-encoded.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}

// Stand-in for the game engine's networking (UnityWebRequest, WWW, WWWForm): real HTTP with System.Net.Http; written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>Form fields sent as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    /// <summary>A GET started at construction; a coroutine that yields it resumes when the reply arrived.</summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly Task task;

        public WWW(string url)
        {
            task = Fetch(url);
        }

        public byte[] bytes { get; private set; }
        public string text { get; private set; }
        public string error { get; private set; }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !task.IsCompleted; }
        }

        private async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await UnityWebRequest.Client.GetAsync(UnityWebRequest.Route(url)))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    text = Encoding.UTF8.GetString(bytes);
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (System.Exception e)
            {
                bytes = new byte[0];
                text = "";
                error = e.Message;
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    /// <summary>Done once the request's task has completed (reply arrived or failed).</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        public override bool isDone
        {
            get { return task.IsCompleted; }
        }
    }

    public class UnityWebRequest
    {
        // One client for the whole process; cookies travel only in the headers the caller sets.
        internal static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false });
        /// <summary>Setting: hosts that requests reach on another host instead (the start points the servers that
        /// the code names at this machine).</summary>
        public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();

        internal static string Route(string url)
        {
            UriBuilder uri = new UriBuilder(url);
            string host;
            if (Hosts.TryGetValue(uri.Host, out host))
            {
                uri.Host = host;
            }
            return uri.Uri.ToString();
        }

        private readonly string url;
        private readonly WWWForm form;
        private readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        private Dictionary<string, string> responseHeaders;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url, WWWForm form)
        {
            this.url = Route(url);
            this.form = form;
        }

        public static UnityWebRequest Post(string url, WWWForm formData)
        {
            return new UnityWebRequest(url, formData);
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return new UnityWebRequestAsyncOperation { task = Run() };
        }

        /// <summary>Header names in upper case; repeated headers joined with ", ". Null before a reply.</summary>
        public Dictionary<string, string> GetResponseHeaders()
        {
            return responseHeaders;
        }

        private async Task Run()
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new FormUrlEncodedContent(form.fields);
                foreach (KeyValuePair<string, string> h in requestHeaders)
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using (HttpResponseMessage response = await Client.SendAsync(request))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
                    {
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    responseHeaders = headers;
                    responseCode = (int)response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (System.Exception e)
            {
                responseCode = 0;
                error = e.Message;
            }
        }
    }
}

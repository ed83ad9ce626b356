// Stand-in for Unity's WWW, WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP (GET, form POST), waited on
// by a coroutine (`yield return www`). Nothing calls out unless the setting IDLEDEFENSE_HOSTS, read at each request
// ("host=127.0.0.1:port,host2=..."), maps the URL's host: the request then goes to http://<mapped address><path and
// query>; an unmapped host gets an error and is not called.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW : CustomYieldInstruction
    {
        readonly Task<(string error, string text, int status)> request;

        public WWW(string url) { request = Send(url, null); }
        public WWW(string url, WWWForm form) { request = Send(url, form); }

        public bool isDone => request.IsCompleted;
        public string error => isDone ? request.Result.error : null;
        public string text => isDone ? request.Result.text : "";
        // frames run faster than real time here: the waiting coroutine's frame waits for the answer (the local server's
        // answer comes within a frame, as it would in Unity)
        public override bool keepWaiting => !request.Wait(30000);

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // the answer's body and status, and an error when the host is not mapped, the call fails or the status is not 2xx
        internal static async Task<(string error, string text, int status)> Send(string url, WWWForm form)
        {
            Uri uri;
            string mapped = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return ("Invalid URL: " + url, "", 0);
            foreach (string entry in (Environment.GetEnvironmentVariable("IDLEDEFENSE_HOSTS") ?? "").Split(','))
            {
                string[] pair = entry.Split('=', 2);
                if (pair.Length == 2 && string.Equals(pair[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)) mapped = pair[1].Trim();
            }
            if (mapped == null) return ("Cannot resolve destination host: " + uri.Host, "", 0);
            try
            {
                string target = "http://" + mapped + uri.PathAndQuery;
                using HttpResponseMessage answer = form == null
                    ? await client.GetAsync(target)
                    : await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
                string body = await answer.Content.ReadAsStringAsync();
                return (answer.IsSuccessStatusCode ? null : (int)answer.StatusCode + " " + answer.ReasonPhrase, body, (int)answer.StatusCode);
            }
            catch (Exception e)
            {
                return (e.Message, "", 0);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal string body = "";
        public string text => body;
    }

    public class UnityWebRequest
    {
        readonly string url;
        readonly WWWForm form;
        Task<(string error, string text, int status)> request;

        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => request != null && request.IsCompleted;
        // a failure to reach the server (as in Unity, an HTTP error status is not one)
        public bool isError => isDone && request.Result.status == 0;

        public CustomYieldInstruction Send()
        {
            request = WWW.Send(url, form).ContinueWith(t => { downloadHandler.body = t.Result.text; return t.Result; });
            return new WaitUntil(() => request.Wait(30000));
        }
    }
}

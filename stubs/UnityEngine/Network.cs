// Stand-in for the Unity engine (not Unity itself): WWW makes real HTTP requests. The host part of
// the address is replaced by the setting GAME_SERVER_HOST (for instance 127.0.0.1:8080); with no
// setting no request leaves the machine and the request ends with an error.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW
    {
        private static readonly HttpClient ms_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> m_task;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
            if (string.IsNullOrEmpty(host))
            {
                m_task = Task.FromException<string>(new InvalidOperationException("no server set (GAME_SERVER_HOST)"));
                return;
            }
            var uri = new UriBuilder(url);
            string[] hostPort = host.Split(':');
            uri.Host = hostPort[0];
            if (hostPort.Length > 1) uri.Port = int.Parse(hostPort[1]);
            m_task = form == null
                ? ms_client.GetStringAsync(uri.Uri)
                : PostAsync(uri.Uri, form);
        }

        private static async Task<string> PostAsync(Uri uri, WWWForm form)
        {
            using HttpResponseMessage response = await ms_client.PostAsync(uri, new FormUrlEncodedContent(form.Fields));
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone { get { return m_task.IsCompleted; } }
        public string error { get { return m_task.IsFaulted ? m_task.Exception.InnerException.Message : null; } }
        public string text { get { return m_task.IsCompletedSuccessfully ? m_task.Result : string.Empty; } }
    }
}

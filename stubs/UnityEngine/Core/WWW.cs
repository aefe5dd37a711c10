// Stand-in for Unity (WWW), written for this project from the scripts' calls: a real HTTP request made with
// HttpClient, a yield instruction that a coroutine waits on until the answer (or the failure) arrives.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task<string> mTask;
        string mError;

        // A POST of postData (a GET when it is null) with the given headers.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
                request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                {
                    if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    else
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            mTask = Fetch(request);
        }

        async Task<string> Fetch(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (var response = await sClient.SendAsync(request).ConfigureAwait(false))
                {
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return body;
                }
            }
            catch (Exception e)
            {
                mError = e is TaskCanceledException ? "Request timeout" : e.Message;
                return string.Empty;
            }
        }

        public bool isDone { get { return mTask.IsCompleted; } }

        public override bool keepWaiting { get { return !isDone; } }

        // The answer's body; empty until done.
        public string text { get { return isDone ? mTask.Result : string.Empty; } }

        // Null on success; the failure (no connection, timeout, HTTP status >= 400) otherwise.
        public string error { get { return isDone ? mError : null; } }

        /// <summary>
        /// Does nothing here, so the request runs on to its end, unlike Unity, whose Dispose aborts
        /// a request still in progress.
        /// </summary>
        public void Dispose() { }
    }
}

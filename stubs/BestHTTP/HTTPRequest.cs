// Stand-in for BestHTTP's HTTPRequest/HTTPResponse: real HTTP through System.Net.Http, callbacks on the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public static class HTTPManager
    {
        static readonly ConcurrentQueue<HTTPRequest> finished = new ConcurrentQueue<HTTPRequest>();
        static int inFlight;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static bool WaitForPending(int timeoutMs) => SpinWait.SpinUntil(() => InFlight == 0, timeoutMs);

        internal static void Started()
        {
            Interlocked.Increment(ref inFlight);
            PlayerLoop.OnFrame -= Deliver;
            PlayerLoop.OnFrame += Deliver;
        }

        internal static void Finished(HTTPRequest r)
        {
            finished.Enqueue(r);
            Interlocked.Decrement(ref inFlight);
        }

        static void Deliver()
        {
            while (finished.TryDequeue(out HTTPRequest r)) r.Deliver();
        }
    }

    public class HTTPRequest
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        HTTPRequestStates finalState;

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = method;
            Callback = callback;
        }

        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));

        public void AddHeader(string name, string value)
        {
            if (!headers.TryGetValue(name, out List<string> v)) headers[name] = v = new List<string>();
            v.Add(value);
        }

        public void SetHeader(string name, string value) => headers[name] = new List<string> { value };

        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial) return this;
            State = HTTPRequestStates.Queued;
            HTTPManager.Started();
            Task.Run(Run);
            return this;
        }

        public void Abort()
        {
            if (State < HTTPRequestStates.Queued || State >= HTTPRequestStates.Finished) return;
            abort.Cancel();
        }

        async Task Run()
        {
            State = HTTPRequestStates.Processing;
            CancellationTokenSource timeout = new CancellationTokenSource(Timeout);
            try
            {
                using (HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan })
                using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri))
                using (CancellationTokenSource both = CancellationTokenSource.CreateLinkedTokenSource(abort.Token, timeout.Token))
                {
                    if (RawData != null) msg.Content = new ByteArrayContent(RawData);
                    else if (fields.Count > 0) msg.Content = new FormUrlEncodedContent(fields);
                    foreach (KeyValuePair<string, List<string>> h in headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                        {
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using (HttpResponseMessage res = await client.SendAsync(msg, both.Token))
                    {
                        byte[] data = await res.Content.ReadAsByteArrayAsync(both.Token);
                        Response = new HTTPResponse((int)res.StatusCode, res.ReasonPhrase, data,
                            res.Headers.Concat(res.Content.Headers).ToDictionary(h => h.Key, h => h.Value.ToList(), StringComparer.OrdinalIgnoreCase));
                        finalState = HTTPRequestStates.Finished;
                    }
                }
            }
            catch (Exception e)
            {
                Exception = e;
                finalState = abort.IsCancellationRequested ? HTTPRequestStates.Aborted
                    : timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut
                    : e is TaskCanceledException || e.InnerException is TimeoutException ? HTTPRequestStates.ConnectionTimedOut
                    : HTTPRequestStates.Error;
            }
            timeout.Dispose();
            HTTPManager.Finished(this);
        }

        internal void Deliver()
        {
            State = finalState;
            if (State != HTTPRequestStates.Finished) Response = null;
            try { Callback?.Invoke(this, Response); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class HTTPResponse
    {
        readonly Dictionary<string, List<string>> headers;
        Texture2D texture;

        internal HTTPResponse(int statusCode, string message, byte[] data, Dictionary<string, List<string>> headers)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
            this.headers = headers;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (texture == null && Data != null)
                {
                    texture = new Texture2D(0, 0);
                    texture.LoadImage(Data);
                }
                return texture;
            }
        }

        public string GetFirstHeaderValue(string name) => headers.TryGetValue(name, out List<string> v) && v.Count > 0 ? v[0] : null;
    }
}

/*
 * Test doubles for the two edges of the client app. FakeApi is the HttpMessageHandler under the
 * API Client, so every request lands in Sent and gets a canned reply or exception. BrowserStorage
 * is the IJSRuntime under Blazored.LocalStorage and keeps items in a dictionary. The assembly
 * attribute makes the test classes run one after another.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.JSInterop;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RestApiTemplate.Tests
{
    /// <summary>
    /// The HTTP side of the API: records each request with its body and answers with Status and
    /// Body, or throws Failure when it is set.
    /// </summary>
    public class FakeApi : HttpMessageHandler
    {
        public Exception Failure { get; set; }
        public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
        public string Body { get; set; } = "{}";
        public List<(HttpRequestMessage Request, string Content)> Sent { get; } = new List<(HttpRequestMessage, string)>();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The request is recorded before Failure is checked, so a request that fails still
            // shows up in Sent. A request without content, such as a GET, is recorded with null.
            Sent.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync()));
            if (Failure != null)
                throw Failure;
            // A new StringContent is built per call, so the same Body can answer any number of
            // requests. The default {} is used where a test sets no reply.
            return new HttpResponseMessage(Status) { Content = new StringContent(Body) };
        }
    }

    /// <summary>
    /// The browser's localStorage, as Blazored.LocalStorage reaches it through JS interop.
    /// </summary>
    public class BrowserStorage : IJSRuntime
    {
        /// <summary>
        /// Values arrive here as the strings Blazored.LocalStorage passes in. In PageContext tests
        /// they read back as JSON text, such as "t2" with its quotes, or true.
        /// </summary>
        readonly Dictionary<string, string> items = new Dictionary<string, string>();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) =>
            InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            // Every supported call passes the item key as its first argument.
            var key = (string)args[0];
            object result = null;
            switch (identifier)
            {
                case "localStorage.setItem": items[key] = (string)args[1]; break;
                // A key that was never set gives null.
                case "localStorage.getItem": result = items.GetValueOrDefault(key); break;
                case "localStorage.removeItem": items.Remove(key); break;
                // Any other JS call throws a JSException, so an unexpected call stops the test.
                default: throw new JSException("Not in localStorage: " + identifier);
            }
            // setItem and removeItem return null as their result.
            return new ValueTask<TValue>((TValue)result);
        }
    }
}

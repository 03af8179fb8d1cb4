using System;
using System.Net;
using System.Net.Http;

namespace TELTATRO.AppKit
{
    /// <summary>
    /// Creates the HTTP clients the kits talk to web services with.
    /// </summary>
    public class HttpClientFactory
    {
        public static HttpClientFactory Shared { get; } = new HttpClientFactory();

        /// <summary>
        /// A client for the service at url, through the proxy when one is given and straight to the
        /// service otherwise.
        /// </summary>
        public HttpClient CreateClient(string url, IWebProxy proxy)
        {
            var handler = new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null };
            return new HttpClient(handler) { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(60) };
        }
    }
}

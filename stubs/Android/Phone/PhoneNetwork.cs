// Stand-in for the phone's network: every request of the app goes to the server named by RENROFEN_SERVER.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http.Configuration;

namespace StandIn
{
    public static class PhoneNetwork
    {
        static int inFlight;

        public static int InFlight => inFlight;

        /// <summary>For the web view: no automatic redirects, no automatic cookies.</summary>
        public static readonly HttpClient Client = new HttpClient(new RoutingHandler(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }));

        /// <summary>Sends the app's Flurl requests through the same route.</summary>
        internal static void Connect() => Flurl.Http.FlurlHttp.Configure(settings => settings.HttpClientFactory = new RoutedClientFactory());

        class RoutedClientFactory : DefaultHttpClientFactory
        {
            public override HttpMessageHandler CreateMessageHandler() => new RoutingHandler(base.CreateMessageHandler());
        }

        class RoutingHandler : DelegatingHandler
        {
            public RoutingHandler(HttpMessageHandler inner) : base(inner) { }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var server = Environment.GetEnvironmentVariable("RENROFEN_SERVER");
                if (string.IsNullOrEmpty(server))
                    throw new HttpRequestException("No network: RENROFEN_SERVER names no server");
                Interlocked.Increment(ref inFlight);
                try
                {
                    var original = request.RequestUri;
                    request.Headers.TryAddWithoutValidation("X-Original-Host", original.Authority);
                    // Unlike a real network, which connects to each URI's own host, every request
                    // goes to RENROFEN_SERVER with only its path and query kept; the original
                    // authority survives only in X-Original-Host.
                    request.RequestUri = new Uri(new Uri(server), original.PathAndQuery);
                    var response = await base.SendAsync(request, cancellationToken);
                    await response.Content.LoadIntoBufferAsync();
                    return response;
                }
                finally
                {
                    Interlocked.Decrement(ref inFlight);
                }
            }
        }
    }
}

/*
 * Runs inside the recognition HttpClient's pipeline, between FFaceHttpClient and the network, and
 * takes tokens from ILoginHttpClient, which keeps them in a shared memory cache. Each request is
 * logged, sent with the current token and retried at most once.
 */
using Microsoft.Extensions.Logging;

using System.Net;
using System.Net.Http.Headers;

using ILogger = Microsoft.Extensions.Logging.ILogger;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace MelriNex.Kiosk.Hw.Findface.Client;

/// <summary>
/// Puts the cached login token on every recognition request. On 401 it waits 5 seconds, then forces
/// a fresh login and sends the request once more.
/// </summary>
internal class FFaceAuthorizationDelegatingHandler : DelegatingHandler
{
    private static readonly TimeSpan _sleepTimeSpan = TimeSpan.FromSeconds(5);

    private readonly ILoginHttpClient _loginHttpClient;
    private readonly ILogger _logger;

    public FFaceAuthorizationDelegatingHandler(ILoginHttpClient loginHttpClient, ILogger<FFaceAuthorizationDelegatingHandler> logger)
    {
        _loginHttpClient = loginHttpClient;
        _logger = logger;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Send request: {Method} {Path}", request.Method, request.RequestUri?.PathAndQuery);

        // With force false a cached token is reused, and a login happens only when none is cached.
        var token = await _loginHttpClient.GetAuthToken(false, cancellationToken: cancellationToken);

        request.Headers.Authorization = new AuthenticationHeaderValue("Token", token);
        var response = await base.SendAsync(request, cancellationToken);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            _logger.LogWarning("Unauthorized request: {Method} {Path}", request.Method, request.RequestUri?.PathAndQuery);            
            // Only the retry's reply reaches the caller, so the first one is released here.
            response.Dispose();

            // The wait honours cancellation, so cancelling during it throws instead of retrying.
            await Task.Delay(_sleepTimeSpan, cancellationToken);
            var newToken = await _loginHttpClient.GetAuthToken(true, cancellationToken: cancellationToken);            

            request.Headers.Authorization = new AuthenticationHeaderValue("Token", newToken);
            // The same request goes out again with the new header; a second 401 is returned as is.
            return await base.SendAsync(request, cancellationToken);
        }

        return response;
    }
}

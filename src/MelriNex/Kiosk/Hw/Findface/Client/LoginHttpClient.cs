/*
 * Obtains and caches the token that recognition requests carry. GetAuthToken returns the token
 * stored under one key in the injected IMemoryCache unless it is forced or nothing usable is
 * cached. In those cases Login posts the kiosk's hotel and kiosk ids and stores the token it gets
 * back. This client's own requests carry Basic credentials set at registration.
 */
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.Hw.Findface.Client.Model;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using System.Net.Http.Json;

using JsonSerializerOptions = System.Text.Json.JsonSerializerOptions;

namespace MelriNex.Kiosk.Hw.Findface.Client;

internal class LoginHttpClient : ILoginHttpClient
{
    private const string TOKEN_KEY = "token";

    private readonly HttpClient _httpClient;
    private readonly ILogger<LoginHttpClient> _logger;
    private readonly IMemoryCache _memCache;

    private readonly long _hotelId;
    private readonly long _kioskId;

    public LoginHttpClient(HttpClient httpClient, ILogger<LoginHttpClient> logger, IMemoryCache memCache, IOptions<KioskServiceConfiguration> kioskOptions)
    {
        _httpClient = httpClient;
        _logger = logger;
        _memCache = memCache;
        _hotelId = kioskOptions.Value.HotelId;
        _kioskId = kioskOptions.Value.KioskId;
    }

    public async Task<string> GetAuthToken(bool force, CancellationToken cancellationToken)
    {
        // A cached empty string counts as missing and leads to a login.
        if (!force && _memCache.TryGetValue(TOKEN_KEY, out string? token) && !string.IsNullOrEmpty(token))
        {
            return token;
        }

        return await Login(cancellationToken);
    }

    private async Task<string> Login(CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, new System.Uri("/auth/login/", System.UriKind.RelativeOrAbsolute))
        {
            Content = JsonContent.Create(new LoginRequest(_hotelId, _kioskId))
        };

        var response = await _httpClient.SendAsync(request, cancellationToken);
        // A non-success status throws here, before the body is read, so nothing is cached.
        response.EnsureSuccessStatusCode();

        var loginResponse = await response.Content.ReadFromJsonAsync<LoginResponse>();
        if (loginResponse == null || loginResponse.token == null)
        {
            throw new System.Exception("Response token is empty");
        }

        _logger.LogWarning("Findface API token successfuly updated");

        // Stored with no expiry, so the token changes only through a forced or fresh login.
        _memCache.Set(TOKEN_KEY, loginResponse.token);
        return loginResponse.token;
    }
}

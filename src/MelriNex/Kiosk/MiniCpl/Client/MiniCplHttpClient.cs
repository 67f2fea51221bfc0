/*
 * Posts a guest check-in session as JSON to the relative path kiosk under the client's base
 * address and reads back the server's session; a non-success status throws HttpRequestException
 * before the body is read.
 */
using System.Net.Http.Json;

namespace MelriNex.Kiosk.MiniCpl.Client
{
    public class MiniCplHttpClient : IMiniCplHttpClient
    {
        private readonly HttpClient _httpClient;

        public MiniCplHttpClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<GuestCheckInSession?> KioskAsync(GuestCheckInSession body)
        {
            var response = await _httpClient.PostAsJsonAsync("kiosk", body);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<GuestCheckInSession>();
        }
    }
}

/*
 * Calls three recognition-service endpoints over the injected HttpClient, whose base address and
 * token handler come from registration: detect for a photo, verify for two detected faces, and
 * stats as a reachability check. Each method builds a URL relative to the base address and parses
 * the body with Newtonsoft.Json only on 200 OK. Otherwise it returns an empty object, zero
 * confidence or null.
 */
using MelriNex.Findface.Client.Models;
using MelriNex.Kiosk.Hw.Findface.Client.Model;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;

using static System.Net.Mime.MediaTypeNames;

namespace MelriNex.Kiosk.Hw.Findface.Client;

public class FFaceHttpClient : IFFaceHttpClient
{
    private readonly HttpClient _httpClient;
    private ILogger<FFaceHttpClient> _logger;

    public FFaceHttpClient(HttpClient httpClient, ILogger<FFaceHttpClient> logger)
    {
        _httpClient = httpClient;
        _logger = logger;
    }

    public async Task<DetectResponse> DetectAsync(Stream body)
    {
        if (body == null)
            throw new ArgumentNullException("body");

        var urlBuilder_ = new System.Text.StringBuilder();
        urlBuilder_.Append("detect");
        // Without a leading slash this resolves under the base address's path when that path ends
        // in a slash, unlike "/stats", which starts at the host root.
        var _url = new Uri(urlBuilder_.ToString(), UriKind.RelativeOrAbsolute);
        using var request_ = new HttpRequestMessage(HttpMethod.Post, _url);
        // The attributes part asks for face detection; disposing this content on return also
        // disposes the caller's stream.
        using var content = new MultipartFormDataContent
            {
                { new StreamContent(body), "photo", "photo.jpg" },               
                { new StringContent("{\"face\": {}}"), "attributes" }
            };

        request_.Content = content;
        var response_ = await _httpClient.SendAsync(request_);
        
        if (response_.StatusCode == HttpStatusCode.OK)
        {
            string responseStr = await response_.Content.ReadAsStringAsync();
            // A literal null body still yields an object, but its objects is null, which callers
            // check.
            return JsonConvert.DeserializeObject<DetectResponse>(responseStr) ?? new DetectResponse();            
        }
        else
        {
            return new DetectResponse();
        }
    }

    public async Task<VerifyResponse> ValidationDetect(string detection1, string detection2)
    {
        // The collection's ToString URL-encodes values, so each detection: prefix goes out as
        // detection%3a.
        NameValueCollection queryParams = HttpUtility.ParseQueryString(string.Empty);
        queryParams["object1"] = "detection:" + detection1;
        queryParams["object2"] = "detection:" + detection2;

        var urlBuilder_ = new System.Text.StringBuilder();
        urlBuilder_.Append("verify");
        urlBuilder_.Append("/?" + queryParams.ToString());
        var _url = new Uri(urlBuilder_.ToString(), UriKind.RelativeOrAbsolute);
        var response_ = await _httpClient.GetAsync(_url);
        if (response_.StatusCode == HttpStatusCode.OK)
        {
            string responseStr = await response_.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<VerifyResponse>(responseStr) ?? new VerifyResponse();
        }
        else
        {
            // Since Compare starts from -1, a failed verify still lifts its result to 0.
            return new VerifyResponse { confidence = 0 };
        }
    }

    public async Task<StatsResponse?> GetStats()
    {
        var urlBuilder_ = new System.Text.StringBuilder();
        urlBuilder_.Append("/stats");
        
        var _url = new Uri(urlBuilder_.ToString(), UriKind.RelativeOrAbsolute);

        using var request_ = new HttpRequestMessage(HttpMethod.Get, _url);
        
        var response_ = await _httpClient.SendAsync(request_);
        if (response_.StatusCode == HttpStatusCode.OK)
        {
            string responseStr = await response_.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<StatsResponse>(responseStr) ?? new StatsResponse();
        }
        else
        {
            // Null marks failure; ProcessServiceDiagnostic treats it as the service not answering.
            return null;
        }
    }
}

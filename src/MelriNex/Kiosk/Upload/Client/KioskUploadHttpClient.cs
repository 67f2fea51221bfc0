/*
 * Uploads a session's files to the relative path file as one multipart form: sessionId and apiKey
 * as text parts, then each file as a part named files under its own file name.
 */
namespace MelriNex.Kiosk.Upload.Client
{
    public class KioskUploadHttpClient : IKioskUploadHttpClient
    {
        private readonly HttpClient _httpClient;

        public KioskUploadHttpClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task FileAsync(string sessionId, string apiKey, IEnumerable<FileParameter> files)
        {
            // Disposing the form disposes its parts and so every file stream, once the post has
            // ended or thrown.
            using var content = new MultipartFormDataContent
            {
                { new StringContent(sessionId), "sessionId" },
                { new StringContent(apiKey), "apiKey" }
            };
            foreach (var file in files)
            {
                content.Add(new StreamContent(file.Data), "files", file.FileName);
            }

            var response = await _httpClient.PostAsync("file", content);
            response.EnsureSuccessStatusCode();
        }
    }
}

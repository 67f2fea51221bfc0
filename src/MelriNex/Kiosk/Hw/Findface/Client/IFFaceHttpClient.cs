/*
 * Asynchronous HTTP client contract: detect faces from a stream, verify two detections against
 * each other, and fetch statistics counters.
 */
using MelriNex.Findface.Client.Models;

namespace MelriNex.Kiosk.Hw.Findface.Client;

public interface IFFaceHttpClient
{
    Task <DetectResponse> DetectAsync(Stream body);
    Task<VerifyResponse> ValidationDetect(string detection1, string detection2);
    Task<Model.StatsResponse> GetStats();
}

/*
 * Internal contract for getting an auth token asynchronously, with a force flag and cancellation.
 */
namespace MelriNex.Kiosk.Hw.Findface.Client;
internal interface ILoginHttpClient
{
    Task<string> GetAuthToken(bool force, CancellationToken cancellationToken);
}

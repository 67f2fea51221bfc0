namespace MelriNex.Kiosk.MiniCpl.Client
{
    /// <summary>
    /// The hotel's check-in server.
    /// </summary>
    public interface IMiniCplHttpClient
    {
        /// <summary>
        /// Posts the session and returns the session the server took.
        /// </summary>
        Task<GuestCheckInSession?> KioskAsync(GuestCheckInSession body);
    }
}

/*
 * Contract for sending text alerts to staff or tech, and photo alerts to staff.
 */
namespace MelriNex.Kiosk.Alerts;

public interface IAlertService
{
    Task SendMessage2StaffAsync(string message, bool notify = true);
    Task SendPhoto2StaffAsync(string photoPath, string message);
    Task SendMessage2TechAsync(string message, bool notify = true);
}

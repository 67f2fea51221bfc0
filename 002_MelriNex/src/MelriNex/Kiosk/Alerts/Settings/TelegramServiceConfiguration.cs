namespace MelriNex.Kiosk.Alerts.Settings
{
	public class TelegramServiceConfiguration 
	{
		/// <summary>
		/// Left null until bound; binding must supply all three values.
		/// </summary>
		public string StaffChatId { get; set; } = null!;
		public string TechChatId { get; set; } = null!;
		public string Token { get; set; } = null!;
	}
}

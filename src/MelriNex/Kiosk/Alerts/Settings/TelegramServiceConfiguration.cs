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
		/// <summary>
		/// The Bot API server, such as http://127.0.0.1:5100; empty means Telegram's own.
		/// </summary>
		public string BaseUrl { get; set; } = string.Empty;
	}
}

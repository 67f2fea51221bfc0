/*
 * Sends alerts through the Telegram Bot API. The constructor reads the token, chat ids and
 * optional server address once from bound options. Each send builds a new bot client from those
 * stored values, so calls share no client state. Text and captions are parsed as Markdown.
 */
using MelriNex.Kiosk.Alerts.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace MelriNex.Kiosk.Alerts.Telegram;

public class TelegramService : IAlertService
{
	private readonly ILogger<TelegramService> _logger;

	private readonly string _token;
	private readonly string _staffChatId;
	private readonly string _techChatId;
	private readonly string? _baseUrl;

	public TelegramService(ILogger<TelegramService> logger, IOptions<TelegramServiceConfiguration> options)
	{
		this._logger = logger;

		this._token = options.Value.Token;
		this._staffChatId = options.Value.StaffChatId;
		this._techChatId = options.Value.TechChatId;
		// An empty configured BaseUrl becomes null, so the client uses Telegram's own server.
		this._baseUrl = string.IsNullOrEmpty(options.Value.BaseUrl) ? null : options.Value.BaseUrl;
	}

	public async Task SendMessage2TechAsync(string message, bool notify = true)
	{
		var client = new TelegramBotClient(new TelegramBotClientOptions(this._token, this._baseUrl));

		// disableNotification is the inverse of notify, so notify=false delivers the message
		// silently.
		await client.SendMessage(this._techChatId, message, parseMode: ParseMode.Markdown,
			disableNotification: !notify);
	}

	public async Task SendMessage2StaffAsync(string message, bool notify = true)
	{
		var client = new TelegramBotClient(new TelegramBotClientOptions(this._token, this._baseUrl));

		await client.SendMessage(this._staffChatId, message, parseMode: ParseMode.Markdown,
			disableNotification: !notify);
	}

	public async Task SendPhoto2StaffAsync(string photoPath, string message)
	{
		var client = new TelegramBotClient(new TelegramBotClientOptions(this._token, this._baseUrl));
		
		// The file stream is disposed when the method returns, after the upload has been awaited.
		await using var stream = System.IO.File.OpenRead(photoPath);
		// Photo alerts are always sent without a notification, whatever the caller wants.
		await client.SendPhoto(this._staffChatId,
			InputFile.FromStream(stream),
			caption: message,
			parseMode: ParseMode.Markdown,
			disableNotification: true);
	}
}

/*
 * Registers alerting: binds TelegramServiceConfiguration from the given configuration and maps
 * IAlertService to TelegramService.
 */
using MelriNex.Kiosk.Alerts;
using MelriNex.Kiosk.Alerts.Settings;
using MelriNex.Kiosk.Alerts.Telegram;
using Microsoft.Extensions.Configuration;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class ServiceCollectionExtensions
{
	public static IServiceCollection AddAlertService(this IServiceCollection services, IConfiguration configureOptions)
	{
		services.Configure<TelegramServiceConfiguration>(configureOptions);
		// Transient lifetime means each resolution creates a new TelegramService.
		services.AddTransient<IAlertService, TelegramService>();

		return services;
	}
}

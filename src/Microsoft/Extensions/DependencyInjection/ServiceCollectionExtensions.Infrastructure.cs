/*
 * Registers FilesHttpClient as the typed HTTP client behind IFilesHttpClient, so resolving the
 * interface yields a FilesHttpClient built with a factory-supplied HttpClient.
 */
using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection
{
    public static partial class ServiceCollectionExtensions
    {
        public static IServiceCollection AddInfrastructure(this IServiceCollection services)
        {
            services.AddHttpClient<IFilesHttpClient, FilesHttpClient>();

            return services;
        }
    }
}

using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Hw.Regula;
using MelriNex.Kiosk.Hw.Regula.Configuration;
using MelriNex.Kiosk.Hw.Regula.Settings;
using READERDEMO;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds the Regula document reader services to the specified IServiceCollection using the given configuration.
    /// </summary>
    /// <param name="services">The IServiceCollection to which the document reader services will be added.</param>
    /// <param name="configureOptions">The configuration holding the reader settings.</param>
    /// <returns>The IServiceCollection with the document reader services added.</returns>
    public static IServiceCollection AddRegulaDocumentReader(this IServiceCollection services, IConfiguration configureOptions)
    {
        services.Configure<RegulaServiceConfiguration>(configureOptions.GetSection("Regula"));
        services.AddRegulaProxyService(configureOptions);
        return services;
    }

    /// <summary>
    /// The proxy is the unkeyed IScannerDevice, so consumers resolving the interface get whichever
    /// keyed implementation the development flag selects.
    /// </summary>
    private static IServiceCollection AddRegulaProxyService(this IServiceCollection services, IConfiguration configureOptions)
    {
        services.Configure<RegulaDevelopmentConfiguration>(configureOptions.GetSection("RegulaDevelopmentConfiguration"));
        // The real reader is a keyed singleton, so the same instance serves every proxy built for
        // the whole process lifetime.
        services.AddKeyedSingleton<IScannerDevice, RegulaService>("prod");
        services.AddKeyedTransient<IScannerDevice, RegulaDevelopmentService>("dev");
        services.Configure<RegulaReaderOptions>(configureOptions.GetSection(nameof(RegulaReaderOptions)));
        // Built explicitly from the logger factory and reader options, so only these two
        // dependencies are resolved for the reader.
        services.AddSingleton(provider => new RegulaReader(provider.GetRequiredService<ILoggerFactory>(), provider.GetRequiredService<IOptions<RegulaReaderOptions>>()));
        // The proxy is transient, so the development flag is read afresh each time an
        // IScannerDevice is resolved.
        services.AddTransient<IScannerDevice>(provider => new RegulaProxyService(provider.GetRequiredService<IOptionsMonitor<RegulaDevelopmentConfiguration>>() , provider.GetRequiredKeyedService<IScannerDevice>("prod"), provider.GetRequiredKeyedService<IScannerDevice>("dev")));
        return services;
    }
}

/*
 * Registers the face camera stack. AddFaceCameraService checks the Findface settings and sets up
 * two clients: a login client with Basic credentials, and a recognition client whose requests pass
 * through the token handler. It then binds the camera and client settings and calls
 * AddFaceCameraProxyService. That method registers the real and development devices under keys and
 * resolves ILivecaptureDevice to a proxy that chooses between them.
 */
using System.Text;

using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Hw.Findface;
using MelriNex.Kiosk.Hw.Findface.Client;
using MelriNex.Kiosk.Hw.Findface.Configuration;
using MelriNex.Kiosk.Hw.Findface.Settings;

namespace Microsoft.Extensions.DependencyInjection;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

public static partial class ServiceCollectionExtensions
{
    public static IServiceCollection AddFaceCameraService(this IServiceCollection services, IConfiguration configureOptions)
    {
        // Only null is rejected; empty strings pass here, and an empty Url then fails in the Uri
        // constructor.
        if (configureOptions["Findface:Url"] == null || configureOptions["Findface:User"] == null || configureOptions["Findface:Password"] == null)
        {
            throw new ArgumentNullException("Findface configuration error");
        }

        var ffBaseUri = new Uri(configureOptions["Findface:Url"]);
        // Basic credentials are user:password encoded as UTF-8 and then Base64.
        var ffBasicAuthenticationString = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{configureOptions["Findface:User"]}:{configureOptions["Findface:Password"]}"));
        var ffTokenAuthenticationString = configureOptions["Findface:Token"];

        services
            .AddHttpClient<ILoginHttpClient, LoginHttpClient>("LoginHttpClient", client =>
            {
                client.BaseAddress = ffBaseUri;
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Basic {ffBasicAuthenticationString}");
            });

        services
            .AddHttpClient<IFFaceHttpClient, FFaceHttpClient>(nameof(FFaceHttpClient), client =>
            {
                client.BaseAddress = new Uri(configureOptions["Findface:Url"]!);
                // Findface:Token is optional; the handler sets Authorization on each request after
                // this default is applied, so the login token is what gets sent.
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Token {ffTokenAuthenticationString}");
            })
            .AddHttpMessageHandler<FFaceAuthorizationDelegatingHandler>();

        // Make sure this is registered in your DI container as a TRANSIENT
        services.AddTransient<FFaceAuthorizationDelegatingHandler>();

        // The memory cache holds the login token shared by all LoginHttpClient instances.
        services.AddMemoryCache();
        services.Configure<FaceCameraServiceConfiguration>(configureOptions.GetSection("LiveCapture"));
        services.Configure<FindFaceClientConfiguration>(configureOptions.GetSection("Findface"));

        services.AddFaceCameraProxyService(configureOptions);
         
        return services;
    }

    private static IServiceCollection AddFaceCameraProxyService(this IServiceCollection services, IConfiguration configureOptions)
    {
        services.Configure<FaceCameraDevelopmentConfiguration>(configureOptions.GetSection("FaceCameraDevelopmentConfiguration"));
        services.AddKeyedTransient<ILivecaptureDevice, FaceCameraService>("prod");
        services.AddKeyedTransient<ILivecaptureDevice, FaceCameraDevelopmentService>("dev");

        // Both keyed devices are created on each resolution, though the proxy keeps only one of
        // them.
        services.AddTransient<ILivecaptureDevice>(provider =>
        {
            var faceCameraDevelopmentConfiguration = provider.GetRequiredService<IOptionsMonitor<FaceCameraDevelopmentConfiguration>>();

            var prodService = provider.GetRequiredKeyedService<ILivecaptureDevice>("prod");
            var devService = provider.GetRequiredKeyedService<ILivecaptureDevice>("dev");

            return new FaceCameraProxyService(faceCameraDevelopmentConfiguration, prodService, devService);
        });

        return services;
    }
} 

// Stand-ins for the kiosk backend's outside servers, on one port: the FindFace face recognition server,
// the Telegram Bot API, the hotel's MiniCpl check-in server, the kiosk upload server, and the sample
// pictures that the backend's development mode downloads. What each one receives is kept under
// KioskServers:ReceivedFolder.
using Microsoft.Extensions.FileProviders;

namespace KioskServers;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Configuration.AddJsonFile("kioskservers.json").AddCommandLine(args);
        var settings = builder.Configuration.GetSection("KioskServers");

        var app = builder.Build();
        var received = new ReceivedFolder(settings["ReceivedFolder"]!);
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(Path.GetFullPath(settings["SamplesFolder"]!)),
            RequestPath = "/samples"
        });
        new FindFaceServer(settings.GetSection("FindFace"), received).Map(app);
        new TelegramServer(received).Map(app);
        new MiniCplServer(received).Map(app);
        new KioskUploadServer(received).Map(app);
        return app;
    }
}

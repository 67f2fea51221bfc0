/*
 * Builds and runs the kiosk web backend: logging goes to the console and a file per day, the
 * KioskService section is bound for options, the listed services and two typed HTTP clients are
 * registered, and controllers are mapped. Every registration has to come before Build, and the
 * routes are mapped on the built app before Run starts serving.
 */
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.MiniCpl.Client;
using MelriNex.Kiosk.Upload.Client;
using Serilog;

var builder = WebApplication.CreateBuilder(args);

// The day's log file is <SaveFilesPath>/_logs/<dd.MM.yyyy>.txt; /diagnostic reads its [ERR] and [FTL] lines.
builder.Host.UseSerilog((context, logger) => logger
    .WriteTo.Console()
    .WriteTo.Map(logEvent => logEvent.Timestamp.ToString("dd.MM.yyyy"), (day, sink) =>
        sink.File(Path.Combine(context.Configuration["KioskService:SaveFilesPath"] ?? string.Empty, "_logs", day + ".txt"))));

builder.Services.Configure<KioskServiceConfiguration>(builder.Configuration.GetSection("KioskService"));
builder.Services.AddInfrastructure();
builder.Services.AddRegulaDocumentReader(builder.Configuration);
builder.Services.AddFaceCameraService(builder.Configuration);
builder.Services.AddAlertService(builder.Configuration.GetSection("Telegram"));
builder.Services.AddHttpClient<IMiniCplHttpClient, MiniCplHttpClient>(client => client.BaseAddress = new Uri(builder.Configuration["MiniCpl:Url"]!));
builder.Services.AddHttpClient<IKioskUploadHttpClient, KioskUploadHttpClient>(client => client.BaseAddress = new Uri(builder.Configuration["KioskUpload:Url"]!));
builder.Services.AddControllers();

var app = builder.Build();
app.MapControllers();
app.Run();

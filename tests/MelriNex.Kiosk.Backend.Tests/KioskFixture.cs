using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace MelriNex.Kiosk.Backend.Tests;

/// <summary>
/// The backend as Program.cs builds it, on the repository's appsettings, with its files and the
/// document lying on the reader in a folder of the test run's own, and the stand-in servers of
/// stubs/KioskServers started on their own address.
/// </summary>
public sealed class KioskFixture : IDisposable
{
    public static readonly string RepoRoot = FindRepoRoot();
    public static readonly string Samples = Path.Combine(RepoRoot, "stubs", "KioskServers", "samples");

    private readonly List<IDisposable> _backends = new();
    private readonly WebApplication _servers;

    public string Root { get; } = Directory.CreateTempSubdirectory("kiosk-tests-").FullName;
    public string DocumentFolder => Path.Combine(Root, "document");
    public string Received => Path.Combine(Root, "received");
    public string SaveFilesPath => Path.Combine(Root, "files");
    public WebApplicationFactory<Program> Production { get; }
    public WebApplicationFactory<Program> Development { get; }

    public KioskFixture()
    {
        ResetDocument();
        _servers = KioskServers.Program.Build(["--KioskServers:ReceivedFolder=" + Received, "--KioskServers:SamplesFolder=" + Samples]);
        _servers.StartAsync().GetAwaiter().GetResult();
        Production = Backend("Production", SaveFilesPath);
        Development = Backend("Development", Path.Combine(Root, "files-dev"));
    }

    /// <summary>
    /// Lays the READERDEMO sample document on the reader again.
    /// </summary>
    public void ResetDocument()
    {
        if (Directory.Exists(DocumentFolder)) Directory.Delete(DocumentFolder, true);
        Directory.CreateDirectory(DocumentFolder);
        foreach (var file in Directory.GetFiles(Path.Combine(RepoRoot, "stubs", "READERDEMO", "sample")))
            File.Copy(file, Path.Combine(DocumentFolder, Path.GetFileName(file)));
    }

    /// <summary>
    /// Another backend, saving its files under saveFilesPath, with the given settings changed.
    /// </summary>
    public WebApplicationFactory<Program> Backend(string environment, string saveFilesPath, params (string Key, string Value)[] settings)
    {
        var backend = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
        {
            builder.UseEnvironment(environment)
                .UseSetting("KioskService:SaveFilesPath", saveFilesPath)
                .UseSetting("RegulaReaderOptions:DocumentFolder", DocumentFolder);
            foreach (var (key, value) in settings) builder.UseSetting(key, value);
        });
        _backends.Add(backend);
        return backend;
    }

    /// <summary>
    /// The calls the Telegram stand-in has kept, in the order they came.
    /// </summary>
    public JsonNode[] TelegramCalls() => Directory.Exists(Path.Combine(Received, "telegram"))
        ? Directory.GetFiles(Path.Combine(Received, "telegram"), "*.json").Order(StringComparer.Ordinal).Select(f => JsonNode.Parse(File.ReadAllText(f))!).ToArray()
        : [];

    public static byte[] Sample(string name) => File.ReadAllBytes(Path.Combine(Samples, name));

    private static string FindRepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "MelriNex.Kiosk.Backend.csproj"))) dir = dir.Parent!;
        return dir.FullName;
    }

    public void Dispose()
    {
        _backends.ForEach(backend => backend.Dispose());
        _servers.DisposeAsync().AsTask().GetAwaiter().GetResult();
        Directory.Delete(Root, true);
    }
}

[CollectionDefinition("kiosk")]
public class KioskCollection : ICollectionFixture<KioskFixture>
{
}

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace MelriNex.Kiosk.Backend.Tests;

/// <summary>
/// The backend as Program.cs builds it, on the repository's appsettings, with its files and the
/// document lying on the reader in a folder of the test run's own.
/// </summary>
public sealed class KioskFixture : IDisposable
{
    public static readonly string RepoRoot = FindRepoRoot();

    public string Root { get; } = Directory.CreateTempSubdirectory("kiosk-tests-").FullName;
    public string DocumentFolder => Path.Combine(Root, "document");
    public string SaveFilesPath => Path.Combine(Root, "files");
    public WebApplicationFactory<Program> Production { get; }

    public KioskFixture()
    {
        ResetDocument();
        Production = Backend("Production", SaveFilesPath);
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

    private WebApplicationFactory<Program> Backend(string environment, string saveFilesPath) =>
        new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
            .UseEnvironment(environment)
            .UseSetting("KioskService:SaveFilesPath", saveFilesPath)
            .UseSetting("RegulaReaderOptions:DocumentFolder", DocumentFolder));

    private static string FindRepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "MelriNex.Kiosk.Backend.csproj"))) dir = dir.Parent!;
        return dir.FullName;
    }

    public void Dispose()
    {
        Production.Dispose();
        Directory.Delete(Root, true);
    }
}

[CollectionDefinition("kiosk")]
public class KioskCollection : ICollectionFixture<KioskFixture>
{
}

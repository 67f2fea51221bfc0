// Part of the outside servers' stand-ins: keeps what they receive, so that a run can be read back.
using OpenCvSharp;

namespace KioskServers;

public class ReceivedFolder(string root)
{
    private long _count;

    /// <summary>
    /// A name that sorts in the order things arrived.
    /// </summary>
    public string NextName() => $"{DateTime.UtcNow:yyyyMMddHHmmssfffffff}-{Interlocked.Increment(ref _count)}";

    /// <summary>
    /// Writes the bytes under part/name, the folders made as needed; the name keeps no path of its own.
    /// </summary>
    public string Save(string part, string name, byte[] content)
    {
        var folder = Path.Combine(root, part);
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, Path.GetFileName(name));
        File.WriteAllBytes(path, content);
        return path;
    }

    public void Append(string part, string name, string line)
    {
        lock (this)
        {
            Directory.CreateDirectory(Path.Combine(root, part));
            File.AppendAllText(Path.Combine(root, part, name), line);
        }
    }

    public static async Task<byte[]> ReadAsync(IFormFile file)
    {
        using var stream = new MemoryStream();
        await file.CopyToAsync(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// The size of a picture; empty for what is not a picture.
    /// </summary>
    public static (int Width, int Height) PictureSize(byte[] picture)
    {
        if (picture.Length == 0) return (0, 0);
        using var image = Cv2.ImDecode(picture, ImreadModes.Unchanged);
        return (image.Width, image.Height);
    }
}

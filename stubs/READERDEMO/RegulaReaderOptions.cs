// Stand-in for the document reader device's SDK: the settings of the stand-in reader.
namespace READERDEMO;

public class RegulaReaderOptions
{
    /// <summary>
    /// The folder that stands for the document lying on the reader (see README.md beside this file).
    /// </summary>
    public string DocumentFolder { get; set; } = string.Empty;
}

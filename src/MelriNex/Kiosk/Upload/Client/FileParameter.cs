/*
 * Pairs a stream of file content with the file name it is uploaded under.
 */
namespace MelriNex.Kiosk.Upload.Client
{
    public class FileParameter
    {
        public FileParameter(Stream data, string fileName)
        {
            Data = data;
            FileName = fileName;
        }

        public Stream Data { get; }
        public string FileName { get; }
    }
}

// Stand-in for the outside ZipDeCompressor library, on System.IO.Compression.

using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ZipDeCompressor
{
    public static class DeCompressor
    {
        /// <summary>
        /// Extracts every entry of the archive into the directory, overwriting existing files.
        /// </summary>
        /// <param name="zipFile">Path of the archive</param>
        /// <param name="directory">Target directory</param>
        /// <param name="files">Paths of the extracted files</param>
        public static void DecompressToDirectory(string zipFile, string directory, out List<string> files)
        {
            files = new List<string>();
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.Combine(directory, entry.FullName);
                    // Folder entries have no name and hold nothing to extract.
                    if (string.IsNullOrEmpty(entry.Name)) continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                    files.Add(path);
                }
            }
        }
    }
}

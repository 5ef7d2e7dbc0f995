/*
 * Packs files into a zip and unpacks a zip into a folder with SharpZipLib. CompressFiles writes
 * one entry per input file, named by its file name alone, at the highest deflate level, and
 * CompressFile wraps it for a single file. DecompressFile extracts only file entries, resolves
 * each target against the output folder and throws IOException for any entry that would land
 * outside it. In both methods the finally block closes the zip even when reading a file throws.
 */
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using System;
using System.Collections.Generic;
using System.IO;

namespace RenbeTo
{
    public static class Zip
    {
        // BUFFER_SIZE better at 4096 since System.IO internally is using a 4kb buffer
        // https://stackoverflow.com/questions/11033897/what-is-an-optimal-buffer-size-when-reading-from-filestream
        const long BUFFER_SIZE = 4096;

        /// <summary>
        /// Compresses the file.
        /// </summary>
        /// <param name="filePath">Input file path.</param>
        /// <param name="zipFilePath">Output zip file path.</param>
        public static void CompressFile(string filePath, string zipFilePath, bool removeSpaceInFileName = false)
        {
            CompressFiles(new List<string> { filePath }, zipFilePath, removeSpaceInFileName);
        }

        /// <summary>
        /// Compresses the files.
        /// </summary>
        /// <param name="filePaths">Input file paths.</param>
        /// <param name="zipFilePath">Output zip file path.</param>
        public static void CompressFiles(List<string> filePaths, string zipFilePath, bool removeSpaceInFileName = false)
        {
            ZipOutputStream zipStream = null;
            try
            {
                // File.Create overwrites any existing zip at that path.
                zipStream = new ZipOutputStream(File.Create(zipFilePath));
                zipStream.SetLevel(Deflater.BEST_COMPRESSION);
                byte[] buffer = new byte[BUFFER_SIZE];
                foreach (var fromFile in filePaths)
                {
                    // Folders are dropped, so two inputs with the same file name in different
                    // folders become two entries with the same name.
                    var entryName = Path.GetFileName(fromFile);
                    // With removeSpaceInFileName, "my file.txt" is stored as "myfile.txt"; the
                    // file on disk keeps its name.
                    ZipEntry zipEntry = new ZipEntry(removeSpaceInFileName ? entryName.Replace(" ", "") : entryName);
                    // Flags the entry name as UTF-8 so that non-ASCII file names are stored
                    // intact.
                    zipEntry.IsUnicodeText = true;
                    zipEntry.DateTime = DateTime.Now;
                    zipStream.PutNextEntry(zipEntry);

                    using (FileStream fs = File.OpenRead(fromFile))
                    {
                        int sourceBytes;
                        do
                        {
                            // The loop ends after a Read returns 0; the last Write of zero bytes
                            // adds nothing.
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            zipStream.Write(buffer, 0, sourceBytes);
                        }
                        while (sourceBytes > 0);
                    }
                }
            }
            finally
            {
                if (zipStream != null)
                {
                    // Finish writes the central directory that lists the entries, then Close
                    // releases the file.
                    zipStream.Finish();
                    zipStream.Close();
                }
            }
        }

        /// <summary>
        /// Decompress the zip file to specified folder.
        /// </summary>
        /// <param name="zipFilePath">The zip file path.</param>
        /// <param name="outFolderPath">Output folder path.</param>
        public static void DecompressFile(string zipFilePath, string outFolderPath)
        {
            ZipFile zipFile = null;
            try
            {
                zipFile = new ZipFile(File.OpenRead(zipFilePath));
                // An empty or null output folder means the current directory; the trailing
                // separator added below stops a sibling such as C:\out2 from passing the prefix
                // test for C:\out.
                var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(outFolderPath) ? "." : outFolderPath);
                if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFolder += Path.DirectorySeparatorChar;
                }
                foreach (ZipEntry entry in zipFile)
                {
                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    var entryFileName = entry.Name;
                    byte[] buffer = new byte[BUFFER_SIZE];
                    var zipStream = zipFile.GetInputStream(entry);

                    // Path.GetFullPath collapses .. segments, so an entry named ..\x.txt resolves
                    // above the folder and fails the check.
                    var fullZipToPath = Path.GetFullPath(Path.Combine(outFolderPath, entryFileName));
                    if (!fullZipToPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException(string.Format("Zip entry '{0}' is outside of the output folder.", entryFileName));
                    }
                    // Creates any subfolders that the entry name implies, so sub/a.txt gets a sub
                    // folder first.
                    var directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    // File.Create replaces an existing file of the same name.
                    using (FileStream outStream = File.Create(fullZipToPath))
                    {
                        ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zipStream, outStream, buffer);
                    }
                }
            }
            finally
            {
                if (zipFile != null)
                {
                    // Giving the ZipFile ownership makes Close also close the FileStream opened
                    // above.
                    zipFile.IsStreamOwner = true;
                    zipFile.Close();
                }
            }
        }
    }
}

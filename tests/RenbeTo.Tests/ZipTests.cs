/*
 * Round-trips files through Zip.CompressFiles and Zip.DecompressFile, including a file larger than
 * one buffer and a name with spaces and a non-ASCII letter. It also checks that extraction throws
 * IOException for hand-built entries whose paths would leave the output folder, and that nothing
 * is written where they point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace RenbeTo.Tests
{
    public class ZipTests
    {
        static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void FilesComeBackWithTheirBytesAndSpacesRemovedFromNames()
        {
            var dir = NewFolder();
            var tin = Path.Combine(dir, "my surface é.tin");
            var gpk = Path.Combine(dir, "job.gpk");
            var big = new byte[10000]; // more than one 4 KB buffer
            new Random(1).NextBytes(big);
            File.WriteAllBytes(tin, new byte[] { 1, 2, 3, 0, 255 });
            File.WriteAllBytes(gpk, big);
            var zip = Path.Combine(dir, "job.zip");

            // With true passed here, the asserts below expect spaces to be dropped from entry
            // names, so "my surface é.tin" comes back as "mysurfaceé.tin".
            Zip.CompressFiles(new List<string> { tin, gpk }, zip, true);
            var outDir = Path.Combine(dir, "out");
            Zip.DecompressFile(zip, outDir);

            // Ordinal ordering makes the comparison independent of culture, so "job.gpk" comes
            // before "mysurfaceé.tin".
            Assert.Equal(new[] { "job.gpk", "mysurfaceé.tin" },
                Directory.GetFiles(outDir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(File.ReadAllBytes(tin), File.ReadAllBytes(Path.Combine(outDir, "mysurfaceé.tin")));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(outDir, "job.gpk")));
        }

        [Theory]
        [InlineData("../evil.txt")]
        [InlineData("../out2/evil.txt")] // a sibling folder that shares the output folder's name as a prefix
        public void AnEntryThatWouldLandOutsideTheOutputFolderIsRefused(string entryName)
        {
            var dir = NewFolder();
            var zip = Path.Combine(dir, "evil.zip");
            // The entry is written directly with SharpZipLib so that its name keeps the ".." part.
            using (var zipStream = new ZipOutputStream(File.Create(zip)))
            {
                zipStream.PutNextEntry(new ZipEntry(entryName));
                zipStream.Write(new byte[] { 42 }, 0, 1);
            }

            // With "out" as the target, "../out2/evil.txt" resolves to dir/out2, whose path text
            // begins with dir/out, so a plain prefix comparison would not catch it.
            Assert.Throws<IOException>(() => Zip.DecompressFile(zip, Path.Combine(dir, "out")));
            // Beyond the exception, no file may exist at the path the entry resolves to.
            Assert.False(File.Exists(Path.GetFullPath(Path.Combine(dir, "out", entryName))));
        }
    }
}

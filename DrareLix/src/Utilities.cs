using RenbeTo;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace DrareLix
{
    /// <summary>
    /// Shared helpers for file picking, archive extraction and encrypting text with the A360
    /// security utility.
    /// </summary>
    public static class Utilities
    {

        /// <summary>
        /// Extract the archive file to the specified folder.
        /// </summary>
        /// <param name="archiveFilenameIn"></param>
        /// <param name="outFolder"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static void ExtractZipFile(string archiveFilenameIn, string outFolder, string password = "")
        {
            if (string.IsNullOrEmpty(archiveFilenameIn))
            {
                throw new System.ArgumentNullException("archiveFilenameIn");
            }
            if (string.IsNullOrEmpty(outFolder))
            {
                // If no folder is given, entries go next to the archive.
                outFolder = Path.GetDirectoryName(archiveFilenameIn);
            }
            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);
                if (!string.IsNullOrEmpty(password))
                {
                    zf.Password = password;     // AES encrypted entries are handled automatically
                }
                // The trailing separator keeps the prefix check below from matching a sibling
                // folder. For example, "C:\out" would otherwise also match "C:\out2\x".
                string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
                if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFolder += Path.DirectorySeparatorChar;
                }
                foreach (ZipEntry zipEntry in zf)
                {
                    // Directory entries are skipped; folders are created from each file's path
                    // instead.
                    if (!zipEntry.IsFile)
                    {
                        continue;           
                    }
                    String entryFileName = zipEntry.Name;

                    String fullZipToPath = Path.GetFullPath(Path.Combine(outFolder, entryFileName));
                    // Entries whose resolved path falls outside the base folder, such as names
                    // containing "..", are skipped rather than written.
                    if (!fullZipToPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;           // entry would be written outside the output folder
                    }

                    byte[] buffer = new byte[4096];     // 4K is optimum
                    Stream zipStream = zf.GetInputStream(zipEntry);

                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                    // of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            finally
            {
                if (zf != null)
                {
                    // Setting IsStreamOwner before Close also closes the FileStream opened above,
                    // which has no using block of its own.
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        /// <summary>
        /// Get single source file from the OpenFileDalog control, with the appointed dialog filter, 
        /// also show warning dialog if the file name is invalid.
        /// </summary>
        /// <param name="dlgFilter"></param>
        /// <returns></returns>
        public static string GetSingleFile(string dlgFilter)
        {
            Debug.Assert(dlgFilter != null);

            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = dlgFilter;
            openFileDlg.FilterIndex = 1;
            openFileDlg.Multiselect = false;

            // Show open file dialog box
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                string file = openFileDlg.FileName;
                string fileName = Path.GetFileName(file);

                string warn = string.Empty;
                // Names containing '#' are rejected before upload.
                if (fileName.Contains("#"))
                {
                    warn = string.Format("The selected file \"{0}\" contains character '#'. It cannot be uploaded to A360. \r\n\r\nPlease specify another file.",
                        fileName);
                }
                else if (fileName.ToLower().EndsWith(".gpk") && 
                    (!fileName.ToLower().StartsWith("job") || fileName.Length > 10))
                {
                    warn = string.Format("The selected GPK file name is invalid. It cannot be uploaded to A360. \r\n\r\nPlease give the file a valid name or select another file.");
                }
                else
                    return file;

                DialogResult result = MessageBox.Show(warn, "Warning!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    // Answering Yes reopens the dialog recursively; No returns an empty string,
                    // the same as cancelling.
                    return GetSingleFile(dlgFilter);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens a folder or an address with the system's opener. Mono's shell execute opens
        /// neither, so on Unix it goes to xdg-open.
        /// </summary>
        public static void OpenWithSystem(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", "\"" + target + "\"");
            }
            else
            {
                Process.Start(target);
            }
        }

        private static CsSecurityUtils.SecureCredStorageUtil securityUtil = null;
        /// <summary>
        /// Created lazily once and cached, so the environment setting is read only on the first
        /// call.
        /// </summary>
        internal static CsSecurityUtils.SecureCredStorageUtil GetSecurityUtil()
        {
            if (securityUtil == null)
            {
                var config = A360.Common.Config.GetA360Configuration();

                var env = config.AppSettings.Settings["environment"].Value;
                string key = "Translator#Key2021";
                securityUtil = new CsSecurityUtils.SecureCredStorageUtil(key, env);
            }
            return securityUtil;
        }

        internal static string GetDecryptedText(string encryptedText)
        {
            return GetSecurityUtil().decrypt(encryptedText);
        }

        internal static string GetEncryptedText(string plainText)
        {
            return GetSecurityUtil().encrypt(plainText);
        }
    }
}

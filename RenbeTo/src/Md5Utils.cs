/*
 * Hashes a file's contents with MD5 and returns 32 lowercase hex characters, two per byte, so
 * bytes 0x0A 0xFF become "0aff"; a missing file throws from File.OpenRead.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace RenbeTo
{
    public class Md5Utils
    {
        public static string GetMd5Value(string filePath)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            using (FileStream stream = File.OpenRead(filePath))
            {
                byte[] bytes = md5.ComputeHash(stream);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    sb.Append(bytes[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }
    }
}

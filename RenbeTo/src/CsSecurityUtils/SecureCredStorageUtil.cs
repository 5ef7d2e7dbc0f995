/*
 * Encrypts and decrypts strings with AES-256 in CBC mode, using a key derived once in the
 * constructor from a password and an environment string. decrypt needs an instance built with the
 * same password and environment as the one that encrypted. encrypt returns Base64 text whose first
 * 16-byte block is the encrypted random IV, and decrypt uses that block as the chaining value for
 * the rest.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace CsSecurityUtils
{
    public class SecureCredStorageUtil
    {
        /// <summary>
        /// Requires at least 15 characters with no whitespace, including a digit, a lower-case
        /// letter, an upper-case letter and one of !@#$%^&amp;+=.
        /// </summary>
        private static readonly Regex VALID_PWD_PATTERN = new Regex("^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z])(?=.*[!@#$%^&+=])(?=\\S+$).{15,}$");

        /// <summary>
        /// The AES block size in bytes, and the length of the leading block that encrypt adds.
        /// </summary>
        private const int IV_LEN = 16;

        private byte[] _key;

        public SecureCredStorageUtil(string password, string enviroment)
        {

            if (!VALID_PWD_PATTERN.IsMatch(password)) {
                throw new ArgumentException("The password provided is not complex enough. It must be 15 charactersand include, one lower, one upper, one digit, one special character.");
            }

            SHA256CryptoServiceProvider digestProvider = new SHA256CryptoServiceProvider();
            // The environment's 32-byte SHA-256 digest is the PBKDF2 salt, so one password gives
            // different keys in different environments.
            byte[] digest = digestProvider.ComputeHash(Encoding.UTF8.GetBytes(enviroment));
            // PBKDF2 with 65536 iterations; this constructor uses HMAC-SHA1.
            Rfc2898DeriveBytes pbkdf2Bytes = new Rfc2898DeriveBytes(password, digest, 65536);
            // Asking for digest.Length, 32 bytes, gives an AES-256 key.
            _key = pbkdf2Bytes.GetBytes(digest.Length);
        }

        public string decrypt(string target)
        {
            byte[] encrypted = Convert.FromBase64String(target);
            byte[] iv = new byte[IV_LEN];

            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = _key;
                aesProvider.Mode = CipherMode.CBC;
                aesProvider.Padding = PaddingMode.PKCS7;

                // In CBC each block needs only the ciphertext block before it, so taking the first
                // 16 bytes as IV and decrypting the rest yields exactly the plaintext; input
                // shorter than 16 bytes makes Array.Copy throw.
                Array.Copy(encrypted, 0, iv, 0, iv.Length);
                using (MemoryStream ms = new MemoryStream()) {
                    using (CryptoStream cs = new CryptoStream(ms, aesProvider.CreateDecryptor(aesProvider.Key, iv), CryptoStreamMode.Write)) {
                        using (BinaryWriter writer = new BinaryWriter(cs)) {
                            writer.Write(encrypted, iv.Length, encrypted.Length - iv.Length);
                        }
                    }
                    // Disposing the CryptoStream flushes the last block and strips the PKCS7
                    // padding, and ToArray still works on the closed MemoryStream; a wrong key
                    // usually throws a padding error at that disposal.
                    return Encoding.UTF8.GetString(ms.ToArray());
                }                
            }
        }

        public string encrypt(string target)
        {
            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = _key;
                aesProvider.Mode = CipherMode.CBC;
                aesProvider.Padding = PaddingMode.PKCS7;

                byte[] rawData = Encoding.UTF8.GetBytes(target);

                // A fresh random IV each call, so encrypting the same text twice gives different
                // output.
                aesProvider.GenerateIV();
                byte[] iv = aesProvider.IV;

                // The chaining value is zero, so the random IV, encrypted as the first block, is
                // what chains the data; chaining from the IV itself would cancel it out.
                using (var encryptor = aesProvider.CreateEncryptor(aesProvider.Key, new byte[IV_LEN]))
                using (MemoryStream ms = new MemoryStream()) {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write)) {
                        using (BinaryWriter writer = new BinaryWriter(cs)) {
                            writer.Write(iv);
                            writer.Write(rawData);
                            // Writes the padded final block into ms; for example 10 bytes of text
                            // plus the 16-byte IV block pad to 32 bytes, which is 44 Base64
                            // characters.
                            cs.FlushFinalBlock();
                        }
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
                    
            }
        }
    }
}

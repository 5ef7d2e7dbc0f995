/*
 * Checks SecureCredStorageUtil built from a password and an environment name. Encrypting the same
 * text twice gives different results. Any instance with the same password and environment can
 * decrypt either result, while another environment cannot recover the text. A password that fails
 * the strength rule is refused by the constructor.
 */
using System;
using System.Security.Cryptography;
using CsSecurityUtils;
using Xunit;

namespace RenbeTo.Tests
{
    public class SecureCredStorageUtilTests
    {
        const string Password = "Tr4nslate&Jobs+2021";
        /// <summary>
        /// The non-ASCII letter puts text encoding into the round trip.
        /// </summary>
        const string Secret = "consumer secret ü 42";

        [Fact]
        public void EncryptedTextDecryptsBackAndEqualInputsEncryptDifferently()
        {
            var util = new SecureCredStorageUtil(Password, "prod");
            var first = util.encrypt(Secret);
            var second = util.encrypt(Secret);

            Assert.NotEqual(first, second);
            Assert.Equal(Secret, util.decrypt(first));
            // A fresh instance can decrypt, so decryption needs only the password, the environment
            // and the encrypted text, not state left by encrypt.
            Assert.Equal(Secret, new SecureCredStorageUtil(Password, "prod").decrypt(second));
        }

        [Fact]
        public void AnotherEnvironmentDoesNotDecryptIt()
        {
            var encrypted = new SecureCredStorageUtil(Password, "prod").encrypt(Secret);
            // Either outcome passes: a CryptographicException leaves null, and a wrong key yields
            // different text.
            string decrypted = null;
            try
            {
                decrypted = new SecureCredStorageUtil(Password, "staging").decrypt(encrypted);
            }
            catch (CryptographicException)
            {
            }
            Assert.NotEqual(Secret, decrypted);
        }

        [Fact]
        public void AWeakPasswordIsRefused()
        {
            // Long enough, with digits and both cases, but no special character.
            Assert.Throws<ArgumentException>(() => new SecureCredStorageUtil("Tr4nslateJobs2021", "prod"));
        }
    }
}

/*
 * Turns short strings into Base64 cipher text and back using a key derived from a pass phrase, so
 * a value can travel as text and be read back later with the same phrase. Both public methods
 * build a fresh cipher through CreateAlgorithm on every call and share no state.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BelteDor.DataAccess
{
    /// <summary>
    /// Reversible encryption of short texts: TripleDES keyed with the MD5 hash of the security key,
    /// carried as Base64.
    /// </summary>
    public class HashHelper
    {
        /// <summary>
        /// The UTF-8 bytes are padded with PKCS7 up to the next multiple of 8. A 5-byte text
        /// becomes 8 bytes, which is 12 Base64 characters. An 8-byte text gains a full padding
        /// block and becomes 16 bytes, which is 24 characters.
        /// </summary>
        public string EncryptTokenUsingMd5(string plainText, string securityKey)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            using (var des = CreateAlgorithm(securityKey))
            {
                byte[] encrypted = des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(encrypted);
            }
        }

        /// <summary>
        /// Recovers the text only with the same securityKey. Input that is not Base64 throws
        /// FormatException, and a different key gives a padding error or unreadable text.
        /// </summary>
        public string DecryptTokenUsingMd5(string cipherText, string securityKey)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (var des = CreateAlgorithm(securityKey))
            {
                byte[] decrypted = des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                return Encoding.UTF8.GetString(decrypted);
            }
        }

        /// <summary>
        /// MD5 yields 16 bytes, which TripleDES accepts as a two-part key. ECB mode uses no IV, so
        /// the phrase is all that has to be kept to decrypt later.
        /// </summary>
        private static TripleDESCryptoServiceProvider CreateAlgorithm(string securityKey)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                return new TripleDESCryptoServiceProvider
                {
                    Key = md5.ComputeHash(Encoding.UTF8.GetBytes(securityKey)),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
            }
        }
    }
}

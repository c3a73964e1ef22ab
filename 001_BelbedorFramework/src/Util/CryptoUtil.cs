/*
 * Encrypt derives separate encryption and MAC keys from the one key text, encrypts the UTF-8 bytes
 * and emits IV, ciphertext and MAC joined into one Base64 string. Decrypt splits that layout,
 * checks the MAC over IV plus ciphertext before any decryption, then reverses Encrypt's steps with
 * the same derived key.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Belbedor.Framework.Util
{
    /// <summary>
    /// Encrypts text with a key into Base64 (AES with a random IV, signed with HMAC-SHA256), and
    /// back. Decrypt throws a CryptographicException for a wrong key or a changed text.
    /// </summary>
    public static class CryptoUtil
    {
        /// <summary>
        /// These are the sizes of the leading AES IV (one block) and the trailing HMAC-SHA256
        /// output, which Decrypt uses to split the decoded bytes.
        /// </summary>
        private const int IvLength = 16;
        private const int MacLength = 32;

        public static string Encrypt(string plainText, string key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(key, "enc");
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                // The MAC covers the IV as well as the ciphertext. Example: a 5-byte text pads to
                // one 16-byte block, so the Base64 holds 16 + 16 + 32 = 64 bytes.
                byte[] data = aes.IV.Concat(cipher).ToArray();
                return Convert.ToBase64String(data.Concat(Sign(data, key)).ToArray());
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            if (all.Length < IvLength + MacLength)
            {
                throw new CryptographicException("The text is too short to have been encrypted.");
            }
            // Everything except the last 32 bytes is the IV plus ciphertext, the part the MAC was
            // computed over.
            byte[] data = all.Take(all.Length - MacLength).ToArray();
            if (!Sign(data, key).SequenceEqual(all.Skip(data.Length)))
            {
                throw new CryptographicException("The text was not encrypted with this key.");
            }
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(key, "enc");
                aes.IV = data.Take(IvLength).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    // Decryption starts at offset 16, so the IV bytes are not decrypted as data.
                    byte[] plain = decryptor.TransformFinalBlock(data, IvLength, data.Length - IvLength);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static byte[] Sign(byte[] data, string key)
        {
            using (var hmac = new HMACSHA256(DeriveKey(key, "mac")))
            {
                return hmac.ComputeHash(data);
            }
        }

        private static byte[] DeriveKey(string key, string purpose)
        {
            using (var sha = SHA256.Create())
            {
                // The purpose prefix gives different "enc" and "mac" keys for the same key text.
                // SHA-256 yields 32 bytes, an AES-256 key.
                return sha.ComputeHash(Encoding.UTF8.GetBytes(purpose + "|" + key));
            }
        }
    }
}

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MagnetMadness.Droid
{
    internal static class AesHelper
    {
        /// <summary>
        /// The salt and iteration count are fixed, so the same password always gives the same
        /// 32-byte (AES-256) key. Changing either makes existing save files unreadable.
        /// </summary>
        private static byte[] CreateKey(string password, int keyBytes = 32)
        {
            byte[] salt = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            DeriveBytes key = new Rfc2898DeriveBytes(password, salt, 250);
            return key.GetBytes(keyBytes);
        }

        /// <summary>
        /// Aes.Create makes a random IV on each call, so the same text encrypts differently every
        /// time. Output is "cipher;iv", both in Base64. For example, 20 bytes of text pad to 32
        /// cipher bytes (44 chars), and the 16-byte IV becomes 24 chars.
        /// </summary>
        public static string Encrypt(this string clearValue, string encryptionKey)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = CreateKey(encryptionKey);

                byte[] encryptedBytes = AesEncryptStringToBytes(clearValue, aes.Key, aes.IV);

                return Convert.ToBase64String(encryptedBytes) + ";" + Convert.ToBase64String(aes.IV);
            }
        }
        private static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
            {
                // An empty string is rejected too, with an ArgumentNullException.
                throw new ArgumentNullException(nameof(plainText));
            }

            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException(nameof(iv));
            }

            // Create an Aes object with the specified key and IV.
            byte[] encrypted;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create an encryptor to perform the stream transform.
                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (ICryptoTransform encryptor = aesAlg.CreateEncryptor())
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // The writer must be disposed before ToArray. Disposing it flushes the
                        // CryptoStream, which writes the final padded block.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                    }

                    encrypted = msEncrypt.ToArray();
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        /// <summary>
        /// Base64 never contains ';', so the first ';' is the separator. Without one, IndexOf
        /// returns -1 and Substring(0, -1) throws.
        /// </summary>
        public static string Decrypt(this string encryptedValue, string encryptionKey)
        {
            string ivString = encryptedValue.Substring(encryptedValue.IndexOf(';') + 1, encryptedValue.Length - encryptedValue.IndexOf(';') - 1);
            encryptedValue = encryptedValue.Substring(0, encryptedValue.IndexOf(';'));
            return AesDecryptStringFromBytes(Convert.FromBase64String(encryptedValue), CreateKey(encryptionKey), Convert.FromBase64String(ivString));
        }

        private static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException(nameof(cipherText));
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException(nameof(iv));
            }

            // Declare the string used to hold the decrypted text.
            string decryptedValue = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create a decrytor to perform the stream transform.
                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    // A wrong key or altered data usually fails the padding check here and throws
                    // a CryptographicException.
                    using (ICryptoTransform decryptor = aesAlg.CreateDecryptor())
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {

                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        decryptedValue = srDecrypt.ReadToEnd();
                    }
                }
            }

            return decryptedValue;
        }
    }
}

/*
 * Encrypts a UTF-8 string under a pass phrase and reverses it. Encrypt draws a random 32-byte salt
 * and 32-byte IV, derives a 32-byte key from the pass phrase and salt with Rfc2898DeriveBytes,
 * encrypts with Rijndael in CBC mode, and returns Base64 of salt, IV and ciphertext in that order.
 * Decrypt splits that layout at the same offsets, derives the same key from the stored salt, and
 * decrypts. Both methods share Keysize and DerivationIterations, so changing either one makes
 * earlier outputs undecryptable.
 */
using System;
using System.Linq;
using System.Text;

namespace SolvaVex.Core.Utilities
{
    /// <summary>
    /// Encrypts and decrypts strings with a pass phrase (Rijndael, CBC, PKCS7, key derived with Rfc2898DeriveBytes).
    /// Encrypting the same data again with the same pass phrase gives a different encrypted text.
    /// </summary>
    public static class StringEncryption
    {
        #region Public methods

        /// <summary>
        /// Encrypt a string
        /// </summary>
        /// <param name="plainText">Clear string to be encrypted</param>
        /// <param name="passPhrase">The key for encryption</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt(string plainText, string passPhrase)
        {
            // A new salt on every call gives a different key, and so a different output, each time
            // the same text is encrypted.
            var saltStringBytes = Generate256BitsOfRandomEntropy();
            var ivStringBytes = Generate256BitsOfRandomEntropy();
            // A null plainText throws here before any key work is done.
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (var password = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                // Keysize / 8 = 32 bytes, giving a 256-bit key.
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new System.Security.Cryptography.RijndaelManaged())
                {
                    // A 256-bit block is why the IV must be 32 bytes; Rijndael allows this size,
                    // while AES fixes the block at 128 bits.
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC;
                    symmetricKey.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new System.IO.MemoryStream())
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor,
                                System.Security.Cryptography.CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // Writes the last PKCS7-padded block; ciphertext length is the
                                // plaintext rounded up to a 32-byte multiple, so 5 bytes give 32
                                // and 32 bytes give 64.
                                cryptoStream.FlushFinalBlock();
                                // Salt fills bytes 0–31 and the IV bytes 32–63, followed by the
                                // ciphertext; Decrypt reads these fixed offsets.
                                var cipherTextBytes = saltStringBytes.Concat(ivStringBytes).Concat(memoryStream.ToArray()).ToArray();
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrypt a string
        /// </summary>
        /// <param name="cipherText">Encrypted string to be decrypted</param>
        /// <param name="passPhrase">The key for decryption</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            // Input that is not valid Base64 throws a FormatException here.
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
            var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
            var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            // Everything after byte 64 is ciphertext; for example, a 96-byte input yields 32
            // ciphertext bytes.
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
            using (var password = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                // The same pass phrase, salt and iteration count reproduce the encryption key; a
                // wrong pass phrase usually fails while the padding is removed, with a
                // CryptographicException.
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new System.Security.Cryptography.RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC;
                    symmetricKey.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor,
                                System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                // The buffer is sized to the ciphertext, which is always longer
                                // than the plaintext once padding is stripped.
                                var plainTextBytes = new byte[cipherTextBytes.Length];
                                // decryptedByteCount excludes the padding, so only that many bytes
                                // are decoded.
                                var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        #endregion Public methods


        #region Private methods

        #region Properties and Fields
        /// <summary>
        /// Used in bits as both key size and block size, and divided by 8 as the salt and IV
        /// length.
        /// </summary>
        private const int Keysize = 256;
        /// <summary>
        /// The PBKDF2 iteration count must match between Encrypt and Decrypt for the key to be the
        /// same.
        /// </summary>
        private const int DerivationIterations = 1000;

        #endregion

        /// <summary>
        /// Fills 32 bytes from the cryptographic random generator; used for both the salt and the
        /// IV.
        /// </summary>
        private static byte[] Generate256BitsOfRandomEntropy()
        {
            var randomBytes = new byte[32];
            using (var rngCsp = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }

        #endregion Private methods
    }
}

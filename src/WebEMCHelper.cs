using System;
using System.Security.Cryptography;
using System.Text;

namespace Elmetor.Ops
{
    /// <summary>
    /// Hex-in, hex-out wrappers over RSA and SHA-256.
    /// </summary>
    internal static class WebEMCHelper
    {
        #region Encryption/Decryption non-sense

        /// <summary>
        ///     Encrypts the specified data using an encryption key.
        /// </summary>
        /// <param name="data">The hexadecimal data to encrypt.</param>
        /// <param name="encryptionKey">The encryption key to encrypt the data with.</param>
        /// <returns>A hexadecimal representation of the encrypted data.</returns>
        internal static string Encrypt(string data, string encryptionKey)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(encryptionKey))
            {
                // An empty key is an error, while empty data simply returns empty.
                throw new Exception("Cannot encrypt using an empty encryption key");
            }

            RSACryptoServiceProvider rsaPublicKey = new RSACryptoServiceProvider();
            // The key is an RSA key in the .NET XML key format. Encrypting needs only the public
            // part.
            rsaPublicKey.FromXmlString(encryptionKey);
            byte[] dataToEncrypt = WebEMCHelper.FromHexString(data);
            // false selects PKCS#1 v1.5 padding instead of OAEP; Decrypt must use the same
            // setting.
            return WebEMCHelper.ToHexString(rsaPublicKey.Encrypt(dataToEncrypt, false));
        }

        /// <summary>
        ///     Decrypts the specified data using a decryption key.
        /// </summary>
        /// <param name="data">The hexadecimal data to decrypt.</param>
        /// <param name="decryptionKey">The decryption key to decrypt the data with.</param>
        /// <returns>A hexadecimal representation of the decrypted data.</returns>
        internal static string Decrypt(string data, string decryptionKey)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(decryptionKey))
            {
                throw new Exception("Cannot decrypt using an empty decryption key");
            }

            RSACryptoServiceProvider rsaPrivateKey = new RSACryptoServiceProvider();
            // Decryption needs a key that contains the private parameters.
            rsaPrivateKey.FromXmlString(decryptionKey);
            byte[] dataToDecrypt = WebEMCHelper.FromHexString(data);
            return WebEMCHelper.ToHexString(rsaPrivateKey.Decrypt(dataToDecrypt, false));
        }

        /// <summary>
        ///     Converts a hexadecimal string to the original byte array
        /// </summary>
        /// <param name="text">A hexadecimal string</param>
        /// <returns>
        ///     The original byte array represented by the hexadecimal string.
        /// </returns>
        internal static byte[] FromHexString(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // An odd trailing hex digit is ignored. Non-hex characters make Convert.ToByte
                // throw.
                byte[] data = new byte[text.Length / 2];
                for (int count = 0; count < text.Length / 2; count++)
                {
                    data[count] = Convert.ToByte(text.Substring(2 * count, 2), 16);
                }

                return data;
            }

            // Returns null, not an empty array, for empty input.
            return null;
        }

        /// <summary>
        ///     Converts an array of 8-bit unsigned integers to its hexadecimal string representation.
        /// </summary>
        /// <param name="bytes">An array of bytes</param>
        /// <returns>
        ///     Hexadecimal string representation of the 8-bit unsigned integers in the array.
        /// </returns>
        internal static string ToHexString(byte[] bytes)
        {
            if (bytes != null)
            {
                var hex = new StringBuilder();
                foreach (byte t in bytes)
                {
                    // Two lowercase digits per byte, so ToHexString(FromHexString(x)) returns x
                    // lowercased for valid even-length x.
                    hex.AppendFormat("{0:x2}", t);
                }

                return hex.ToString();
            }

            return string.Empty;
        }

        internal static byte[] ComputeHash(string data, string key)
        {
            SHA256CryptoServiceProvider hashSha256 = new SHA256CryptoServiceProvider();
            // Key and data are joined before hashing; ASCII maps non-ASCII characters to '?'.
            byte[] textWithoutSalt = Encoding.ASCII.GetBytes(key + data);

            return hashSha256.ComputeHash(textWithoutSalt);
        }

        #endregion Encryption/Decryption non-sense
    }
}

// Stand-in for the security utilities: symmetric encryption with a key the caller gives (AES); no protected store exists on this machine, so data protected by it cannot be read here.
using System;
using System.IO;
using System.Security.Cryptography;
using Elmetor.PosCore.DataStore.DbRecords;

namespace SimphonyUtilities.Security
{
    public enum ESecSymEncAlg
    {
        AES256,
    }

    public static class SecurityApi
    {
        private const ESECRc Failed = (ESECRc)(-1);

        public static ESecSymEncAlg SecDefaultSymEncAlg
        {
            // AES-256 is the one algorithm this library offers (see SecEncryptData).
            get { return ESecSymEncAlg.AES256; }
        }

        /// <summary>
        /// Encrypts with AES-256 (CBC): the key is the SHA-256 of the given key bytes, and the
        /// random IV is written before the cipher text.
        /// </summary>
        public static ESECRc SecEncryptData(byte[] key, ESecSymEncAlg algorithm, byte[] plainData, out byte[] encryptedData)
        {
            encryptedData = null;
            if (key == null || plainData == null)
            {
                return Failed;
            }

            using (SHA256 sha = SHA256.Create())
            using (Aes aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(key);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(plainData, 0, plainData.Length);
                    }
                    encryptedData = output.ToArray();
                }
            }
            return ESECRc.ESECRc_OK;
        }

        /// <summary>
        /// Data protected by the workstation's protected store. There is no such store on this
        /// machine, so nothing can be unprotected: the result is a failure and no data.
        /// </summary>
        public static ESECRc SecDecryptDPAPI(long entropy, bool machineScope, byte[] protectedData, out byte[] data)
        {
            data = null;
            return Failed;
        }

        /// <summary>The paths of the security files; this machine has none.</summary>
        public static ESECRc SecFilePaths(out string[] paths)
        {
            paths = new string[0];
            return ESECRc.OK;
        }
    }
}

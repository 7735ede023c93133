// Stand-in for the POS core state library: the workstation's authentication with its service and its session key.
using System;
using System.Security.Cryptography;
using Elmetor.TotalsPosting;

namespace Elmetor.PosCore.State
{
    /// <summary>
    /// Whether the workstation is authenticated, and the session key data is encrypted with.
    /// </summary>
    public class PosAuthenticationState
    {
        private static long sNextKeyId = 1;

        public AuthenticationStatus AuthenticationStatus { get; set; }
        public string DatastoreURL { get; set; }
        public long ServiceID { get; set; }
        public byte[] PlainSessionKey { get; private set; }
        public byte[] EncryptedSessionKey { get; private set; }
        public long WorkstationAuthKeyID { get; private set; }
        public bool KeyUsed { get; set; }

        public bool CanEncrypt
        {
            get { return PlainSessionKey != null && PlainSessionKey.Length > 0; }
        }

        /// <summary>
        /// Makes a new random session key (there is no service here to wrap it, so the key sent with data is the key itself).
        /// </summary>
        public void CreateSessionKey()
        {
            byte[] key = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }
            PlainSessionKey = key;
            EncryptedSessionKey = (byte[])key.Clone();
            WorkstationAuthKeyID = System.Threading.Interlocked.Increment(ref sNextKeyId);
            KeyUsed = false;
        }
    }
}

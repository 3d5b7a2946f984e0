/*
 * Produces 16 bytes from the cryptographic random number generator, a new array on every call,
 * used as the AES IV for each encryption.
 */
using System.Security.Cryptography;

namespace Dalmeren.Cryptography
{
    public class InitialVector
    {
        public static byte[] GetRandomIV()
        {
            using (RNGCryptoServiceProvider cryptoProvider = new RNGCryptoServiceProvider())
            {
                byte[] randomBytesArray = new byte[16];
                cryptoProvider.GetBytes(randomBytesArray);
                return randomBytesArray;
            }
        }
    }
}

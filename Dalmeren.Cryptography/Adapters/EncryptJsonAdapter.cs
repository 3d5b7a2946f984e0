/*
 * Serializes any object to JSON and encrypts that text with the given key, returning Base64 that
 * begins with a fresh random IV.
 */
using Newtonsoft.Json;

namespace Dalmeren.Cryptography.Adapters
{
    public class EncryptJsonAdapter
    {
        public static string Get(byte[] encryptionKey, object source)
        {
            Crypto crypto = new Crypto(new AesEmbeddedIVCryptoStrategy(encryptionKey));
            return crypto.Encrypt(JsonConvert.SerializeObject(source));
        }
    }
}

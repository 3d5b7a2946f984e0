/*
 * Decrypts a Base64 string that carries its own IV using the given key, then deserializes the
 * resulting JSON text into T.
 */
using Newtonsoft.Json;

namespace Dalmeren.Cryptography.Adapters
{
    public class DecryptJsonAdapter
    {
        public static T Get<T>(byte[] encryptionKey, string source)
        {
            Crypto crypto = new Crypto(new AesEmbeddedIVCryptoStrategy(encryptionKey));
            return JsonConvert.DeserializeObject<T>(crypto.Decrypt(source));
        }
    }
}

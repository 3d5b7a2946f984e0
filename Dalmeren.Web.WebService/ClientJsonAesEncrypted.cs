/*
 * Wraps the JSON web client so that request bodies are sent as encrypted text and responses are
 * decrypted before use. Post and Put serialize the request to JSON, encrypt it with an AES
 * strategy built from EncryptionKey, and hand the ciphertext to the base client. Every method asks
 * the base for a string response, decrypts it with the same key, then deserializes the plaintext
 * JSON into T.
 */
using Dalmeren.Cryptography;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Dalmeren.Web.WebService
{
    public class ClientJsonAesEncrypted : ClientJson
    {
        /// <summary>
        /// Must be set before any call. A new Crypto is built from it on each call, so a changed
        /// key applies to later requests.
        /// </summary>
        public byte[] EncryptionKey { get; set; }

        public async override Task<T> PostAsync<T>(string url, object request)
        {
            var json = JsonConvert.SerializeObject(request);
            var theCrypto = new Crypto(new AesEmbeddedIVCryptoStrategy(EncryptionKey));
            var encryptedJson = theCrypto.Encrypt(json);
            // The base is called with string so the raw encrypted response comes back undecoded;
            // deserializing to T is only possible after decryption.
            var response = await base.PostAsync<string>(url, encryptedJson);
            return JsonConvert.DeserializeObject<T>(theCrypto.Decrypt(response));
        }

        public async override Task<T> PutAsync<T>(string url, object request)
        {
            var json = JsonConvert.SerializeObject(request);
            var theCrypto = new Crypto(new AesEmbeddedIVCryptoStrategy(EncryptionKey));
            var encryptedJson = theCrypto.Encrypt(json);
            var response = await base.PutAsync<string>(url, encryptedJson);
            return JsonConvert.DeserializeObject<T>(theCrypto.Decrypt(response));
        }

        public async override Task<T> GetAsync<T>(string url)
        {
            // Get and Delete carry no body, so only the response passes through decryption.
            var theCrypto = new Crypto(new AesEmbeddedIVCryptoStrategy(EncryptionKey));
            var response = await base.GetAsync<string>(url);
            return JsonConvert.DeserializeObject<T>(theCrypto.Decrypt(response));
        }

        public async override Task<T> DeleteAsync<T>(string url)
        {
            var theCrypto = new Crypto(new AesEmbeddedIVCryptoStrategy(EncryptionKey));
            var response = await base.DeleteAsync<string>(url);
            return JsonConvert.DeserializeObject<T>(theCrypto.Decrypt(response));
        }
    }
}

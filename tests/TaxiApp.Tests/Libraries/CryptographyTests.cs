/*
 * Checks the AES helpers: a strategy that puts a random IV in front of the ciphertext, JSON
 * adapters that encrypt and decrypt objects with a key, and a web client that posts encrypted
 * JSON. The last test runs a one-request HttpListener server that decrypts the body with the same
 * key and answers with an encrypted object, so the client's request and response encoding are both
 * checked end to end.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Dalmeren.Cryptography;
using Dalmeren.Cryptography.Adapters;
using Dalmeren.Web.WebService;
using Newtonsoft.Json;
using Xunit;

namespace TaxiApp.Tests.Libraries
{
    public class CryptographyTests
    {
        /// <summary>
        /// Sixteen ASCII bytes, an AES-128 key length; every test and the test server use it.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("0123456789abcdef");

        /// <summary>
        /// Public settable properties let the JSON serializer round-trip it.
        /// </summary>
        public class Payload
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void StringAndBytesRoundTripWithEmbeddedIV()
        {
            var crypto = new Crypto(new AesEmbeddedIVCryptoStrategy(Key));
            var encrypted = crypto.Encrypt("Hej med dig æøå");
            Assert.NotEqual("Hej med dig æøå", encrypted);
            // A separate Crypto instance decrypts the text, so nothing the first instance keeps is
            // needed for decryption.
            Assert.Equal("Hej med dig æøå", new Crypto(new AesEmbeddedIVCryptoStrategy(Key)).Decrypt(encrypted));

            // 1500 bytes span several 16-byte blocks (93.75 of them), and the cast wraps values
            // after 255.
            var bytes = Enumerable.Range(0, 1500).Select(i => (byte)i).ToArray();
            var encryptedBytes = crypto.Encrypt(bytes);
            // The random IV travels in the first 16 bytes, so a fresh instance can decrypt.
            Assert.Equal(bytes, new Crypto(new AesEmbeddedIVCryptoStrategy(Key)).Decrypt(encryptedBytes));

            // Each encryption draws a new IV, also after the same instance has decrypted a message.
            Assert.NotEqual(encrypted, crypto.Encrypt("Hej med dig æøå"));
            var strategy = new AesEmbeddedIVCryptoStrategy(Key);
            new Crypto(strategy).Decrypt(encryptedBytes);
            // Taking the first 16 bytes compares only the IVs of the two messages.
            Assert.NotEqual(encryptedBytes.Take(16), new Crypto(strategy).Encrypt(bytes).Take(16));
        }

        [Fact]
        public void JsonAdaptersRoundTripAndWrongKeyFails()
        {
            var encrypted = EncryptJsonAdapter.Get(Key, new Payload { Name = "Taxa", Count = 3 });
            var payload = DecryptJsonAdapter.Get<Payload>(Key, encrypted);
            Assert.Equal("Taxa", payload.Name);
            Assert.Equal(3, payload.Count);

            var wrongKey = Encoding.ASCII.GetBytes("fedcba9876543210");
            // ThrowsAny accepts any exception type, so the test fixes only that decrypting with
            // another key fails, not how.
            Assert.ThrowsAny<Exception>(() => DecryptJsonAdapter.Get<Payload>(wrongKey, encrypted));
        }

        [Fact]
        public async Task ClientJsonAesEncryptedPostsAnEncryptedJsonString()
        {
            // Next(20000) gives 0 to 19999, so the port lies between 20000 and 39999.
            var port = 20000 + new Random().Next(20000);
            var prefix = $"http://127.0.0.1:{port}/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();

            // Serves exactly one request on a background task and returns its HTTP method, which
            // the test awaits after the client call.
            var server = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // The body is a JSON string that holds the encrypted JSON of the request.
                var request = DecryptJsonAdapter.Get<Payload>(Key, JsonConvert.DeserializeObject<string>(body));
                // The reply gets the same wrapping as the request, encrypted text serialized again
                // as a JSON string. Name gains an exclamation mark and Count doubles, so Bil and
                // 21 come back as Bil! and 42.
                var answer = JsonConvert.SerializeObject(EncryptJsonAdapter.Get(Key, new Payload { Name = request.Name + "!", Count = request.Count * 2 }));
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                return context.Request.HttpMethod;
            });

            var client = new ClientJsonAesEncrypted { EncryptionKey = Key };
            var response = await client.PostAsync<Payload>(prefix + "api/test", new Payload { Name = "Bil", Count = 21 });

            Assert.Equal("POST", await server);
            Assert.Equal("Bil!", response.Name);
            Assert.Equal(42, response.Count);
        }
    }
}

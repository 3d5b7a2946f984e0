/*
 * Offers byte-array, Base64-string and stream forms of encrypt and decrypt, all delegating to one
 * ICryptoStrategy. The array and string forms stage data in MemoryStreams and call the stream
 * methods, so in those paths the strategy always gets a MemoryStream destination.
 */
using System.IO;

namespace Dalmeren.Cryptography
{
    public class Crypto : ICrypto
    {
        private ICryptoStrategy cryptoStrategy;

        public Crypto(ICryptoStrategy cryptoStrategy)
        {
            this.cryptoStrategy = cryptoStrategy;
        }

        public byte[] Decrypt(byte[] source)
        {
            using (MemoryStream sourceStream = new MemoryStream(source))
            {
                using (MemoryStream destinationStream = new MemoryStream())
                {
                    Decrypt(sourceStream, destinationStream);
                    // ToArray returns every written byte regardless of the stream's position.
                    return destinationStream.ToArray();
                }
            }
        }

        public string Decrypt(string source)
        {
            string decryptedValue = string.Empty;

            using (MemoryStream sourceStream = new MemoryStream())
            {
                using (MemoryStream destinationStream = new MemoryStream())
                {
                    BinaryWriter binaryWriter = new BinaryWriter(sourceStream);
                    // Throws FormatException when source is not valid Base64; the decoded bytes
                    // are the ones Encrypt(string) produced, IV first when the embedded-IV
                    // strategy is used.
                    byte[] sourceBytes = System.Convert.FromBase64String(source);
                    binaryWriter.Write(sourceBytes);
                    binaryWriter.Flush();
                    // Rewinding makes decryption start at the first byte instead of at the end of
                    // what was just written.
                    sourceStream.Position = 0;
                    Decrypt(sourceStream, destinationStream);

                    // Relies on the strategy leaving the destination at position 0; the bytes are
                    // read as text with StreamReader's default UTF-8 decoding.
                    decryptedValue = new StreamReader(destinationStream).ReadToEnd();
                }
            }

            return decryptedValue;
        }

        public void Decrypt(Stream source, Stream destination)
        {
            cryptoStrategy.Decrypt(source, destination);
        }

        public byte[] Encrypt(byte[] source)
        {
            using (MemoryStream sourceStream = new MemoryStream(source))
            {
                using (MemoryStream destinationStream = new MemoryStream())
                {
                    Encrypt(sourceStream, destinationStream);
                    return destinationStream.ToArray();
                }
            }
        }

        public string Encrypt(string source)
        {
            string encryptedValue = string.Empty;

            using (MemoryStream sourceStream = new MemoryStream())
            {
                using (MemoryStream destinationStream = new MemoryStream())
                {
                    // StreamWriter's default encoding is UTF-8 without a byte-order mark, so only
                    // the string's own bytes are encrypted.
                    StreamWriter streamWriter = new StreamWriter(sourceStream);
                    streamWriter.Write(source);
                    streamWriter.Flush();
                    sourceStream.Position = 0;
                    Encrypt(sourceStream, destinationStream);

                    // With the embedded-IV strategy, "hello" is 5 bytes, padded to 16, plus a
                    // 16-byte IV gives 32 bytes, which Base64 turns into 44 characters.
                    byte[] destinationBytes = destinationStream.ToArray();
                    encryptedValue = System.Convert.ToBase64String(destinationBytes);
                }
            }

            return encryptedValue;
        }

        public void Encrypt(Stream source, Stream destination)
        {
            cryptoStrategy.Encrypt(source, destination);
        }
    }
}

/*
 * Encrypts or decrypts a whole stream with AES in CBC mode and PKCS7 padding, using the Key and IV
 * held on the instance. Both directions go through Transform, which builds a new transform from
 * the current Key and IV on each call, so changing IV between calls changes the next result.
 */
using System.IO;
using System.Security.Cryptography;

namespace Dalmeren.Cryptography
{
    public class AesCryptoStrategy : ICryptoStrategy
    {
        /// <summary>
        /// Byte count of the IV that subclasses read and write; 16 matches the AES block size.
        /// </summary>
        protected const int keyLength = 16;

        public byte[] IV { get; set; }
        public byte[] Key { get; set; }

        public AesCryptoStrategy(byte[] key, byte[] iv)
        {
            this.Key = key;
            this.IV = iv;
        }

        public virtual void Decrypt(Stream source, Stream destination)
        {
            Transform(CryptoDirection.Decryption, source, destination);
        }

        protected virtual void Transform(CryptoDirection cryptoDirection, Stream source, Stream destination)
        {
            ICryptoTransform cryptoTransform = CryptoTransform(cryptoDirection);
            var memoryStream = new MemoryStream();
            // Only a destination whose type is exactly MemoryStream takes the buffered path; a
            // subclass of MemoryStream does not.
            var isDestinationMemoryStream = destination.GetType().Equals(typeof(MemoryStream));

            // Other destinations receive output directly, and the final padded block is written
            // when the CryptoStream is disposed at the end of this using block.
            using (var cryptoStream = new CryptoStream(isDestinationMemoryStream ? memoryStream : destination, cryptoTransform, CryptoStreamMode.Write))
            {
                byte[] buffer = new byte[1024];

                while (true)
                {
                    // Reads 1024-byte chunks until Read returns 0; PKCS7 output is a multiple of
                    // 16 bytes, so 20 plaintext bytes encrypt to 32.
                    int readed = source.Read(buffer, 0, 1024);
                    if (readed == 0)
                    {
                        if (isDestinationMemoryStream)
                        {
                            // The final block must be flushed before copying, or the padded tail
                            // would be missing; the copy appends at the destination's current
                            // position, which keeps any IV already written there, and the rewind
                            // lets callers read from the start.
                            cryptoStream.FlushFinalBlock();
                            memoryStream.Position = 0;
                            memoryStream.CopyTo(destination);
                            destination.Flush();
                            destination.Position = 0;
                        }
                        return;
                    }

                    cryptoStream.Write(buffer, 0, readed);
                }
            }
        }

        public virtual void Encrypt(Stream source, Stream destination)
        {
            Transform(CryptoDirection.Encryption, source, destination);
        }

        /// <summary>
        /// The transform captures Key and IV at the moment of the call, so IV must already be set
        /// when Transform starts.
        /// </summary>
        private ICryptoTransform CryptoTransform(CryptoDirection cryptoDirection)
        {
            using AesCryptoServiceProvider cryptoProvider = new AesCryptoServiceProvider()
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                IV = this.IV,
                Key = this.Key,
            };

            return cryptoDirection == CryptoDirection.Encryption ? cryptoProvider.CreateEncryptor() : cryptoProvider.CreateDecryptor();
        }
    }
}

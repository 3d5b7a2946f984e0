/*
 * Prefixes each ciphertext with its own 16-byte random IV and reads that prefix back when
 * decrypting, so only the key has to be shared.
 */
using System.IO;

namespace Dalmeren.Cryptography
{
    public class AesEmbeddedIVCryptoStrategy : AesCryptoStrategy
    {
        public AesEmbeddedIVCryptoStrategy(byte[] key) : base(key, InitialVector.GetRandomIV())
        {

        }

        public override void Decrypt(Stream source, Stream destination)
        {
            BinaryReader binReader = new BinaryReader(source);
            // Leaves the source positioned just after the IV, so the base class decrypts only the
            // ciphertext.
            this.IV = binReader.ReadBytes(keyLength);
            base.Decrypt(source, destination);
        }

        public override void Encrypt(Stream source, Stream destination)
        {
            BinaryWriter binWriter = new BinaryWriter(destination);
            // A new IV on every call, which also changes this instance's IV property.
            this.IV = InitialVector.GetRandomIV();
            binWriter.Write(this.IV);
            base.Encrypt(source, destination);
        }
    }
}

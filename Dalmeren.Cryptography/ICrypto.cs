/*
 * Stream-level encrypt and decrypt contract that Crypto implements by delegating.
 */
using System.IO;

namespace Dalmeren.Cryptography
{
    public interface ICrypto
    {
        void Decrypt(Stream source, Stream destination);

        void Encrypt(Stream source, Stream destination);
    }
}

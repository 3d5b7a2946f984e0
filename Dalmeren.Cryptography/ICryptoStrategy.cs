/*
 * Algorithm behind Crypto: reads source and writes transformed bytes to destination.
 */
using System.IO;

namespace Dalmeren.Cryptography
{
    public interface ICryptoStrategy
    {
        void Decrypt(Stream source, Stream destination);

        void Encrypt(Stream source, Stream destination);
    }
}

/*
 * Selects whether AesCryptoStrategy builds an encryptor or a decryptor.
 */
namespace Dalmeren.Cryptography
{
    public enum CryptoDirection
    {
        Decryption,
        Encryption
    }
}

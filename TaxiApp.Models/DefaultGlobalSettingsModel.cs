/*
 * Exposes a static key whose getter encodes a fixed ASCII literal into a new byte array on every
 * read.
 */
using System.Text;

namespace TaxiApp.Models
{
    public class DefaultGlobalSettingsModel
    {
        public static byte[] EncryptionKey
        {
            get
            {
                return Encoding.ASCII.GetBytes("PLACEHOLDER_KEY_");
            }
        }
    }
}

/*
 * Derives repeatable identifiers from a string by SHA-1 hashing its UTF-8 bytes. Each public
 * method reshapes the same 20-byte digest into a Guid, hex text or an int, so equal strings always
 * give equal results.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Telvonex.OptimizerCommon.Util
{
    public class HashUtil
    {
        public static Guid GetGuid(string stringToHash)
        {
            // Keeps the first 16 of the 20 digest bytes, which is the length the Guid byte-array
            // constructor requires.
            return new Guid(GetHash(stringToHash).Take(16).ToArray());
        }

        public static string GetHashedId(string stringToHash)
        {
            // Gives 40 uppercase hex digits, with the dashes from BitConverter removed.
            return BitConverter.ToString(GetHash(stringToHash)).Replace("-", string.Empty);
        }

        public static int GetHashedInt(string stringToHash)
        {
            // Reads the first four digest bytes in the machine's byte order.
            return BitConverter.ToInt32(GetHash(stringToHash), 0);
        }

        private static byte[] GetHash(string stringToHash)
        {
            using (var sha = new SHA1CryptoServiceProvider())
            {
                var bytes = Encoding.UTF8.GetBytes(stringToHash);
                return sha.ComputeHash(bytes);
            }
        }
    }
}

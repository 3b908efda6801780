/*
 * Hashes a string's UTF-8 bytes with MD5; HashGuid wraps the 16-byte digest in a Guid and returns
 * its text, so equal strings always give equal GUIDs.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Velrirex.Robot.Common.Helpers
{
    public class EncodingHelper
    {
        public static byte[] Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
        }

        public static string HashGuid(string input)
        {
            return new Guid(Hash(input)).ToString();
        }
    }
}

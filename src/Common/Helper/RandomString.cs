/*
 * Returns a string of the given length, each character drawn cryptographically at random from
 * ASCII letters and digits.
 */
using System.Security.Cryptography;

namespace Jalrono.Common.Helper
{
    public static class RandomString
    {
        public static string RandomStringGenerator(int length)
        {
            return RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", length);
        }
    }
}

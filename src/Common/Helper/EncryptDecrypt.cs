using System;
using System.Text;

namespace Jalrono.Common.Helper
{
    public static class EncryptDecrypt
    {
        /// <summary>
        /// Base64 of the text's UTF-8 bytes.
        /// </summary>
        public static string Base64EncodingMethod(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}

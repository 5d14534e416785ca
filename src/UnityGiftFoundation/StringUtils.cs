using System.Security.Cryptography;
using System.Text;

namespace UnityGiftFoundation
{
    public static class StringUtils
    {
        /// <summary>
        /// Lower-case hex of the MD5 of the UTF-8 bytes (the server protocol's signature).
        /// </summary>
        public static string Md5Sum(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            StringBuilder builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}

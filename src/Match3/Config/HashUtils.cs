using System.Security.Cryptography;
using System.Text;

namespace Match3.Config
{
    /// <summary>
    /// Hashes used by the stage configs.
    /// </summary>
    public static class HashUtils
    {
        /// <summary>
        /// MD5 of the UTF-8 text, as 32 lowercase hex digits.
        /// </summary>
        public static string GetMD5Hash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            StringBuilder builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }

        /// <summary>
        /// A distinct number for each board cell (x, y) with y below 1000.
        /// </summary>
        public static int HashPosition(int x, int y)
        {
            return x * 1000 + y;
        }
    }
}

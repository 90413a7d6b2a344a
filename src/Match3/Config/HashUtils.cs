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
            return System.Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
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

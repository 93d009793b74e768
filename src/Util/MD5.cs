using System.Text;

namespace Util
{
    public static class MD5
    {
        /// <summary>
        /// The MD5 digest of the UTF-8 text, as 32 lower-case hex digits.
        /// </summary>
        public static string Hash(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var hex = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}

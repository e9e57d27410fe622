using System.Security.Cryptography;
using System.Text;

namespace MW2 {

    public static class MathEncrypt {

        /// <summary>
        /// MD5 of the UTF-8 bytes of text, as 32 lower-case hex digits.
        /// </summary>
        public static string Md5(string text) {

            var hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            var result = new StringBuilder(hash.Length * 2);
            for (int i = 0; i < hash.Length; ++i) {

                result.Append(hash[i].ToString("x2"));

            }
            return result.ToString();

        }

    }

}

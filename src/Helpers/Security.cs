/*
 * Encrypts text under a key and IV fixed when the class loads, so equal texts give equal outputs.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace JalneVia.Helpers
{
    public static class Security
    {
        private static readonly byte[] key = Encoding.UTF8.GetBytes("Alr3l1nG4m3-JalneVia-K3y-2020-32");

        private static readonly byte[] iv = Encoding.UTF8.GetBytes("Alr3l1nG4m3-IV16");

        // AES, in base64url so that it goes into a URL query as it is
        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // The default CBC mode with PKCS7 padding fills whole 16-byte blocks: 5 input
                // bytes give 16, and 16 give 32.
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);

                // 16 cipher bytes give 24 base64 characters ending in "=="; 22 remain after
                // trimming.
                return Convert.ToBase64String(cipher).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }
    }
}

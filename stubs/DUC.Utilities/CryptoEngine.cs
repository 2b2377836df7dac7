// Stand-in for CryptoEngine of the maker's utility library DUC.Utilities, which can't be had here.
// Written from its one caller: Encrypt really encrypts (AES, a random IV before the cipher text, Base64)
// with the key of the site's appSettings "EncryptionKey"; useHashing derives the key as that key's SHA-256.
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace DUC.Utilities.CryptoEngine
{
    public static class CryptoEngine
    {
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] key = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["EncryptionKey"]);
            if (useHashing)
            {
                using (SHA256 sha = SHA256.Create())
                {
                    key = sha.ComputeHash(key);
                }
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(toEncrypt);
                byte[] cipher;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }
    }
}

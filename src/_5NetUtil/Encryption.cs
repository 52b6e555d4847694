using System;
using System.Security.Cryptography;
using System.Text;

namespace _5NetUtil
{
    public class Encryption
    {
        // AES-256-CBC: key = SHA-256 of this constant, IV = MD5 of it (see README for how a value is made)
        const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        public string Decrypt(string cipherText)
        {
            byte[] secret = Encoding.UTF8.GetBytes(EncryptionKey);
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            using (var md5 = MD5.Create())
            {
                aes.Key = sha.ComputeHash(secret);
                aes.IV = md5.ComputeHash(secret);
                byte[] data = Convert.FromBase64String(cipherText);
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The string cipher of the licence's name block: AES with a key derived from a fixed phrase; the
/// text is the base64 of a random IV followed by the cipher text. Input that is not such text
/// throws.
/// </summary>
internal static class Crypto
{
    private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("LorneNix name block"));

    public static string Encrypt(string text)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            aes.GenerateIV();
            var plain = Encoding.UTF8.GetBytes(text);
            using (var encryptor = aes.CreateEncryptor())
            {
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }
    }

    public static string Decrypt(string text)
    {
        var data = Convert.FromBase64String(text);
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            aes.IV = data.Take(aes.BlockSize / 8).ToArray();
            using (var decryptor = aes.CreateDecryptor())
            {
                var plain = decryptor.TransformFinalBlock(data, aes.IV.Length, data.Length - aes.IV.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}

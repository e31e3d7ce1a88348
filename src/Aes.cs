using System;
using System.Text;

/// <summary>
/// AES-256-CBC with a key in code; text in and Base64 out. Decrypt throws on text that is not
/// Base64 or not padded as this key writes it (GameData catches that).
/// </summary>
public class Aes
{
    public static Aes instance;
    private static readonly byte[] KEY = Encoding.UTF8.GetBytes("TowerDefence-Progress-Key-2014!!");
    private static readonly byte[] IV = Encoding.UTF8.GetBytes("Progress-IV-0001");

    public Aes()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private static System.Security.Cryptography.Aes Create()
    {
        System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
        aes.Key = KEY;
        aes.IV = IV;
        return aes;
    }

    public string Encrypt(string plain)
    {
        using (System.Security.Cryptography.Aes aes = Create())
        {
            byte[] data = Encoding.UTF8.GetBytes(plain);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    public string Decrypt(string cipher)
    {
        using (System.Security.Cryptography.Aes aes = Create())
        {
            byte[] data = Convert.FromBase64String(cipher);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }
}

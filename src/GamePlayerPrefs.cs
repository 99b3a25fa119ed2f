using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Turns stored settings into registry entries: names become their MD5 hash, values are AES
/// encrypted and written as Base64. Decrypt reverses Encrypt.
/// </summary>
public static class GamePlayerPrefs
{
    private static readonly byte[] m_Key = Hash("GamePlayerPrefs.Key");
    private static readonly byte[] m_IV = Hash("GamePlayerPrefs.IV");

    /// <summary>The MD5 of the text as 32 lower-case hex digits.</summary>
    public static string GetHash(string text)
    {
        return BitConverter.ToString(Hash(text)).Replace("-", "").ToLower();
    }

    public static string Encrypt(string text)
    {
        using (Aes aes = Create())
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    public static string Decrypt(string text)
    {
        using (Aes aes = Create())
        {
            byte[] data = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    static Aes Create()
    {
        Aes aes = Aes.Create();
        aes.Key = m_Key;
        aes.IV = m_IV;
        return aes;
    }

    static byte[] Hash(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
        }
    }
}

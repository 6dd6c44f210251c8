// Small working replacement of the ZPlayerPrefs library: PlayerPrefs whose keys and values are
// stored encrypted (AES) with a key made from the password and salt given to Initialize.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    static byte[] key, iv;

    public static void Initialize(string newPassword, string newSalt)
    {
        var derived = Rfc2898DeriveBytes.Pbkdf2(newPassword, Encoding.UTF8.GetBytes(newSalt), 1000, HashAlgorithmName.SHA256, 48);
        key = derived[..32];
        iv = derived[32..];
    }

    static string Encrypt(string text)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv));
    }

    static string Decrypt(string text)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), iv));
    }

    public static void SetString(string name, string value) => PlayerPrefs.SetString(Encrypt(name), Encrypt(value ?? ""));
    public static string GetString(string name, string defaultValue = "") =>
        HasKey(name) ? Decrypt(PlayerPrefs.GetString(Encrypt(name))) : defaultValue;
    public static void SetInt(string name, int value) => SetString(name, value.ToString());
    public static int GetInt(string name, int defaultValue = 0) => int.TryParse(GetString(name), out var n) ? n : defaultValue;
    public static bool HasKey(string name) => PlayerPrefs.HasKey(Encrypt(name));
    public static void DeleteKey(string name) => PlayerPrefs.DeleteKey(Encrypt(name));
    public static void Save() => PlayerPrefs.Save();
}

/*
 * Returns the SHA-256 digest of the string's UTF-8 bytes as 64 uppercase hex characters, two per
 * byte, using one shared static hash instance.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Hasher
{
    static HashAlgorithm hashcode = System.Security.Cryptography.SHA256.Create();

    public static string Hash(string secret) {
       var hash = hashcode.ComputeHash(Encoding.UTF8.GetBytes(secret));
       var hashString= new StringBuilder();
       foreach (var b in hash) {
            hashString.Append(b.ToString("X2"));
         }
         return hashString.ToString();
    }
}

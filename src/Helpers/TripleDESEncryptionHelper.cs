using System;
using System.Security.Cryptography;
using System.Text;

namespace MotorSimulator.Helpers;

/// <summary>
/// Triple DES in CBC mode with one fixed key; the outer layer over the AES cipher text.
/// Text is UTF-8; cipher text is Base64.
/// </summary>
public static class TripleDESEncryptionHelper
{
    #region Fields
    private static readonly byte[] Key = Encoding.ASCII.GetBytes("Tq4#Vn8!Ks2@Xw6$Hb9%Lm3Z");
    private static readonly byte[] IV = Encoding.ASCII.GetBytes("Mot3DES!");
    #endregion

    #region Methods
    public static string Encrypt(string plainText)
    {
        using var des = Create();
        return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(plainText), IV));
    }

    public static string Decrypt(string cipherText)
    {
        using var des = Create();
        return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(cipherText), IV));
    }

    private static TripleDES Create()
    {
        var des = TripleDES.Create();
        des.Key = Key;
        return des;
    }
    #endregion
}

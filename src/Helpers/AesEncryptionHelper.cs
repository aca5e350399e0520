using System;
using System.Security.Cryptography;
using System.Text;

namespace MotorSimulator.Helpers;

/// <summary>
/// AES-256 in CBC mode with one of ten fixed keys, chosen by a key index from 0 to 9 that travels
/// with the message. Text is UTF-8; cipher text is Base64.
/// </summary>
public static class AesEncryptionHelper
{
    #region Fields
    private static readonly string[] Keys =
    {
        "K7m#Qx2v!Lp9@Rz4$Wt6^Yb1&Nc8*Hd3",
        "f5G%jS0k(Ue7)Va2_Ob9+Ir4=Mh6~Xl1",
        "P3q{Zw8}Ty5[Cn0]Ds7;Ea2:Gk9<Bm4>",
        "r6H?uJ1.Vx3,Lo8/Wi5|Fe0`Nq7'Sa2\"",
        "T9c!Mz4@Kp1#Ag6$Rb3%Jy8^Uf5&Dl0*",
        "w2E(Xs7)Hn4_Qv9+Co6=Pk1~Gt8{Yi3}",
        "B8d[Lr5]Zu0;Fm7:Ih2<Sw9>Oj4?Ve1.",
        "n4Y,Qa9/Te6|Kx3`Wb8'Mc5\"Rg0!Dp7@",
        "J1s#Uk6$Co3%Hz8^Lv5&Af2*Ny7(Gm4)",
        "e7W_Ri2+Xq9=Pd4~Bs1{Tl6}Mo3[Ku8]",
    };
    private static readonly byte[] IV = Encoding.ASCII.GetBytes("Mot0rSim#IV-2024");
    #endregion

    #region Methods
    public static string Encrypt(string plainText, int keyIndex)
    {
        using var aes = Create(keyIndex);
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), IV));
    }

    public static string Decrypt(string cipherText, int keyIndex)
    {
        using var aes = Create(keyIndex);
        return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), IV));
    }

    private static Aes Create(int keyIndex)
    {
        var aes = Aes.Create();
        aes.Key = Encoding.ASCII.GetBytes(Keys[keyIndex]);
        return aes;
    }
    #endregion
}

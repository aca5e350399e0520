using MotorSimulator.Helpers;
using System.Security.Cryptography;
using Xunit;

namespace MotorSimulator.Tests;

public class EncryptionHelperTests
{
    private const string Text = "모터 속도 1200rpm\r\n정지";

    [Fact]
    public void BothLayers_RoundTrip_OnlyWithTheSameKeyIndex()
    {
        var encrypted = TripleDESEncryptionHelper.Encrypt(AesEncryptionHelper.Encrypt(Text, 7));
        var aesCipher = TripleDESEncryptionHelper.Decrypt(encrypted);

        Assert.Equal(Text, AesEncryptionHelper.Decrypt(aesCipher, 7));

        string? wrong = null;
        try { wrong = AesEncryptionHelper.Decrypt(aesCipher, 3); } catch (CryptographicException) { }
        Assert.NotEqual(Text, wrong);
    }
}

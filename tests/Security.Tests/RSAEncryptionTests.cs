/*
 * Tests the RSA helper class: a key pair is created, text and bytes are encrypted with the public
 * half and recovered with the private half, and the private key is carried through its string form
 * and a temporary file and must still decrypt.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Security;
using Xunit;

public class RSAEncryptionTests
{
    [Fact]
    public void PairedKeysEncryptAndDecryptStringsAndBytes()
    {
        RSAParameters pub, priv;
        RSAEncryption.CreatePairedKeys(out pub, out priv);
        // D is the private exponent, so the public parameters must come back without it.
        Assert.Null(pub.D);

        string secret = RSAEncryption.RSAEncryptString("口令 secret", pub);
        Assert.NotEqual("口令 secret", secret);
        Assert.Equal("口令 secret", RSAEncryption.RSADecryptString(secret, priv));

        byte[] data = Encoding.ASCII.GetBytes("bytes");
        // The same flag value goes to both the encrypt and the decrypt call, since the two sides
        // have to agree for the bytes to come back equal.
        Assert.Equal(data, RSAEncryption.RSADecrypt(RSAEncryption.RSAEncrypt(data, pub, true), priv, true));
    }

    [Fact]
    public void KeyRoundTripsThroughStringAndFile()
    {
        RSAParameters pub, priv;
        RSAEncryption.CreatePairedKeys(out pub, out priv);

        RSAParameters fromString = RSAEncryption.MakeKeyFromString(RSAEncryption.MakeKeyToString(priv));
        Assert.Equal(priv.Modulus, fromString.Modulus);
        Assert.Equal(priv.D, fromString.D);

        string file = Path.GetTempFileName();
        RSAEncryption.SaveKeyToFile(file, priv);
        RSAParameters fromFile = RSAEncryption.LoadKeyFromFile(file);
        // The file is deleted before the assertion, so a failing decryption check leaves no key
        // file behind.
        File.Delete(file);
        Assert.Equal("ok", RSAEncryption.RSADecryptString(RSAEncryption.RSAEncryptString("ok", pub), fromFile));
    }
}

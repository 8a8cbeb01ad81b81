/*
 * Tests the certificate helper class. Each test builds a certificate from the info that Info fills
 * in, using the external tool found in the test directory. The tests then check the certificate's
 * subject and expiry, match its public key to a returned private key, and carry it through string
 * and raw-data forms. They also add it to and remove it from a certificate store and reopen keys
 * from named key containers. Store and container names get a GUID suffix so that runs don't
 * collide.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Security;
using Xunit;

public class X509CertificateTests
{
    // makecert.exe (the stand-in) is copied beside this assembly.
    static readonly string MakeCertDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

    /// <summary>
    /// The validity runs from today to 30 days on, which CreateCertificateWithMakeCert checks
    /// against the certificate's NotAfter.
    /// </summary>
    static T_CertInfo Info(string subject, int serial)
    {
        T_CertInfo info = new T_CertInfo();
        info.Subject = subject;
        info.FriendlyName = "friend";
        info.SerialNumber = serial;
        info.BeginDate = DateTime.Today;
        info.EndDate = DateTime.Today.AddDays(30);
        return info;
    }

    [Fact]
    public void CreateCertificateWithMakeCert()
    {
        X509Certificate2 cert = Security.X509Certificate.CreateCertificate(MakeCertDir, MakeCertDir, Info("CN=plain", 12));
        Assert.Equal("CN=plain", cert.Subject);
        // Only the date part is compared, because NotAfter also carries a time of day.
        Assert.Equal(DateTime.Today.AddDays(30), cert.NotAfter.Date);
    }

    [Fact]
    public void CreateCertificateWithPrivateKeyCarriesThatKeysPublicHalf()
    {
        RSAParameters privateKey;
        X509Certificate2 cert = Security.X509Certificate.CreateCertificate(MakeCertDir, MakeCertDir, Info("CN=keyed", 13), out privateKey);

        // The public key is read back from the certificate and exported without private parts, so
        // a matching modulus proves it belongs to the returned private key.
        RSAParameters pub = ((RSACryptoServiceProvider)cert.PublicKey.Key).ExportParameters(false);
        Assert.Equal(privateKey.Modulus, pub.Modulus);
        Assert.Equal("hello", RSAEncryption.RSADecryptString(RSAEncryption.RSAEncryptString("hello", pub), privateKey));
    }

    [Fact]
    public void CertificateRoundTripsThroughStringAndRawData()
    {
        X509Certificate2 cert = Security.X509Certificate.CreateCertificate(MakeCertDir, MakeCertDir, Info("CN=roundtrip", 14));

        // Two separate encodings are tested: the whole certificate as a string, and its raw bytes
        // as a string rebuilt through Create. Matching thumbprints prove that nothing changed.
        X509Certificate2 back = Security.X509Certificate.StringToCert(Security.X509Certificate.CertToString(cert));
        Assert.Equal(cert.Thumbprint, back.Thumbprint);

        byte[] raw = Security.X509Certificate.StringToRawData(Security.X509Certificate.RawDataToString(cert.RawData));
        Assert.Equal(cert.Thumbprint, Security.X509Certificate.Create(raw).Thumbprint);
    }

    [Fact]
    public void StoreAddGetRemove()
    {
        // The GUID keeps the subject unique, so a certificate left over from an earlier run cannot
        // satisfy GetCert.
        string subject = "CN=store" + Guid.NewGuid().ToString("N");
        X509Certificate2 cert = Security.X509Certificate.CreateCertificate(MakeCertDir, MakeCertDir, Info(subject, 15));
        const string storeName = "SecurityTests";

        Security.X509Certificate.Add(cert, storeName, StoreLocation.CurrentUser);
        Assert.Equal(cert.Thumbprint, Security.X509Certificate.GetCert(subject, storeName, StoreLocation.CurrentUser).Thumbprint);

        Security.X509Certificate.Remove(cert, storeName, StoreLocation.CurrentUser);
        // Once the certificate is removed, GetCert finds nothing for the subject and returns null.
        Assert.Null(Security.X509Certificate.GetCert(subject, storeName, StoreLocation.CurrentUser));
    }

    [Fact]
    public void MakeCertPutsTheCertificateInTheCurrentUserMyStore()
    {
        string subject = "CN=my" + Guid.NewGuid().ToString("N");
        X509Certificate2 cert = Security.X509Certificate.CreateCertificate(MakeCertDir, MakeCertDir, Info(subject, 16));

        Assert.Equal(cert.Thumbprint, Security.X509Certificate.GetCert(subject, "my", StoreLocation.CurrentUser).Thumbprint);
        // The certificate is removed again so that repeated runs do not pile up entries in the
        // user's personal store.
        Security.X509Certificate.Remove(cert, "my", StoreLocation.CurrentUser);
    }

    [Fact]
    public void KeyFromNamedContainerIsKept()
    {
        string name = "SecurityTests" + Guid.NewGuid().ToString("N");
        RSACryptoServiceProvider first = Security.X509Certificate.GetKeyFromContainer(name);
        byte[] modulus = first.ExportParameters(false).Modulus;
        Assert.Equal(modulus, Security.X509Certificate.GetKeyFromContainer(name).ExportParameters(false).Modulus);

        RSACryptoServiceProvider other = Security.X509Certificate.GetKeyFromContainer(name + "x");
        Assert.NotEqual(modulus, other.ExportParameters(false).Modulus);
        // Turning persistence off before Clear deletes the keys from their containers, so the test
        // leaves no containers behind.
        first.PersistKeyInCsp = false; first.Clear();
        other.PersistKeyInCsp = false; other.Clear();
    }
}

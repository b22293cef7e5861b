using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IMHelper.Tests
{
    /// <summary>
    /// Puts a self-signed certificate with its private key into the current user's personal store.
    /// </summary>
    public class StoredCertificate : IDisposable
    {
        public readonly string Name = "IMHelperTest" + Guid.NewGuid().ToString("N");
        public readonly X509Certificate2 Certificate;

        public StoredCertificate()
        {
            string folder = Path.Combine(Path.GetTempPath(), Name);
            Directory.CreateDirectory(folder);
            string key = Path.Combine(folder, "key.pem"), cert = Path.Combine(folder, "cert.pem"), pfx = Path.Combine(folder, "cert.pfx");
            Runner.Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN={Name} -keyout {key} -out {cert}");
            Runner.Run("openssl", $"pkcs12 -export -legacy -in {cert} -inkey {key} -out {pfx} -passout pass:test");
            Certificate = new X509Certificate2(pfx, "test");
            Runner.Run("certmgr", $"-importKey -c -p test My {pfx}");
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(Certificate);
            store.Close();
            Directory.Delete(folder, true);
        }

        public void Dispose()
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Remove(Certificate);
            store.Close();
        }
    }

    public class CertificateTests : IClassFixture<StoredCertificate>
    {
        private readonly StoredCertificate stored;

        public CertificateTests(StoredCertificate stored)
        {
            this.stored = stored;
        }

        [Fact]
        public void GetCertificatesListsTheStoredCertificate()
        {
            JToken entry = JArray.Parse(Runner.IMHelper("GetCertificates"))
                .Single(c => (string)c["SubjectName"] == stored.Name);

            Assert.Equal(stored.Name, (string)entry["CertificateName"]);
            Assert.Equal($"Valid from {stored.Certificate.NotBefore:dd/MM/yyyy} to {stored.Certificate.NotAfter:dd/MM/yyyy}",
                (string)entry["ValidDate"]);
        }

        [Fact]
        public void EncryptTextSignsAndEnvelopesForTheNamedCertificate()
        {
            var envelope = new EnvelopedCms();
            envelope.Decode(Convert.FromBase64String(Runner.IMHelper("EncryptText", "secret text", stored.Name)));
            envelope.Decrypt(new X509Certificate2Collection(stored.Certificate));
            var signed = new SignedCms();
            signed.Decode(envelope.ContentInfo.Content);
            signed.CheckSignature(true);

            Assert.Equal(stored.Certificate.Thumbprint, signed.SignerInfos[0].Certificate.Thumbprint);
            Assert.Equal("secret text", Encoding.Unicode.GetString(signed.ContentInfo.Content));
        }

        [Fact]
        public void EncryptTextWithAnUnknownCertificatePrintsNoCipherText()
        {
            Assert.Equal("", Runner.IMHelper("EncryptText", "secret text", "NoSuchCertificate" + Guid.NewGuid().ToString("N")));
        }
    }
}

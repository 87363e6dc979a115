/*
 * Builds RSA certificates with the .NET CertificateRequest API: a self-signed root that can act as
 * issuer and leaves signed by it, plus the base64 public key form that the wireless payload takes.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SoldeTra.Tests
{
    /// <summary>
    /// Makes the keys and certificates that the tests hand to the library.
    /// </summary>
    internal static class TestKeys
    {
        public static string PublicKey(RSA key)
        {
            // The DER-encoded SubjectPublicKeyInfo in base64, the form
            // Utils.PrepareWirelessSettings accepts as a public key.
            return Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
        }

        public static X509Certificate2 Root(RSA key)
        {
            var request = new CertificateRequest("CN=Test Root", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Marks the root as a certificate authority allowed to sign certificates, which chain
            // building needs of an issuer.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
            // Valid from three years back to one year ahead, because Create refuses a leaf whose
            // span falls outside its issuer's; a leaf ending yesterday starts a year and a day
            // ago, still inside.
            return request.CreateSelfSigned(DateTimeOffset.Now.AddYears(-3), DateTimeOffset.Now.AddYears(1));
        }

        public static X509Certificate2 Leaf(RSA key, X509Certificate2 root, DateTimeOffset notAfter)
        {
            var request = new CertificateRequest("CN=Test Printer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Each leaf lasts exactly one year up to notAfter and has a fixed serial number.
            return request.Create(root, notAfter.AddYears(-1), notAfter, new byte[] { 1, 2, 3, 4 });
        }
    }
}

/*
 * Checks CryptoGraphicUtils.GetClaimFromJwt on JWTs built by StandInPrinter.SignedJwt, whose
 * certificate is issued by a test root, along with the CryptoError each call leaves behind. Every
 * test first replaces the roots in the process-wide HpDeviceRootCertRegister, which is why the
 * class sits in a collection whose classes xUnit runs one at a time. The third argument turns
 * certificate validation on, and the fourth lets an expired certificate pass.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SoldeTra.Printer;
using Xunit;

namespace SoldeTra.Tests
{
    [Collection("HpDeviceRootCertRegister")]
    public class JwtClaimTests
    {
        /// <summary>
        /// Keys are made once for the class, so every test shares the same Root and leaf key.
        /// </summary>
        private static readonly RSA RootKey = RSA.Create(2048);
        private static readonly RSA LeafKey = RSA.Create(2048);
        private static readonly X509Certificate2 Root = TestKeys.Root(RootKey);

        private static string LeafJwt(DateTimeOffset notAfter)
        {
            // The leaf certificate is signed by Root, and the JWT by the leaf's key, with
            // "the-key" as its public_key claim.
            return StandInPrinter.SignedJwt(LeafKey, TestKeys.Leaf(LeafKey, Root, notAfter), "the-key");
        }

        private static CryptoGraphicUtils WithRoots(params X509Certificate2[] roots)
        {
            // Clears before adding, so only the given roots are registered for the instance
            // returned.
            HpDeviceRootCertRegister.Singleton.ClearCerts();
            HpDeviceRootCertRegister.Singleton.AddCerts(Array.ConvertAll(roots, root => Convert.ToBase64String(root.RawData)));
            return new CryptoGraphicUtils();
        }

        [Fact]
        public void ClaimComesFromJwtWhoseCertificateARegisteredRootIssued()
        {
            var crypto = WithRoots(Root);

            Assert.Equal("the-key", crypto.GetClaimFromJwt(LeafJwt(DateTimeOffset.Now.AddMonths(6)), "public_key", true, false));
            Assert.Equal(CryptoStatus.ValidationSuccess, crypto.CryptoError);
        }

        [Fact]
        public void UntrustedOrChangedJwtGivesNoClaim()
        {
            var jwt = LeafJwt(DateTimeOffset.Now.AddMonths(6));
            // A root made from a fresh key is registered instead, so the genuine leaf chains to
            // nothing registered.
            var crypto = WithRoots(TestKeys.Root(RSA.Create(2048)));

            Assert.Null(crypto.GetClaimFromJwt(jwt, "public_key", true, false));
            Assert.Equal(CryptoStatus.ValidationFailed, crypto.CryptoError);
            // The register also records the JWT that failed validation.
            Assert.True(HpDeviceRootCertRegister.Singleton.IsFailedValidateJwt(jwt));

            var parts = jwt.Split('.');
            // Swapping the payload while keeping the header and signature breaks the signature:
            // with validation on the result is VerificationFailed, and with it off the swapped
            // claim is read.
            var changed = parts[0] + "." + StandInPrinter.Base64Url("{\"public_key\":\"other-key\"}") + "." + parts[2];
            crypto = WithRoots(Root);
            Assert.Null(crypto.GetClaimFromJwt(changed, "public_key", true, false));
            Assert.Equal(CryptoStatus.VerificationFailed, crypto.CryptoError);
            Assert.Equal("other-key", crypto.GetClaimFromJwt(changed, "public_key", false, false));

            // A header holding only alg fails as ValidationFailed.
            Assert.Null(crypto.GetClaimFromJwt(StandInPrinter.Base64Url("{\"alg\":\"RS256\"}") + "." + parts[1] + "." + parts[2], "public_key", true, false));
            Assert.Equal(CryptoStatus.ValidationFailed, crypto.CryptoError);

            // A string that is not a JWT fails even with validation off.
            Assert.Null(crypto.GetClaimFromJwt("not.a-jwt", "public_key", false, false));
            Assert.Equal(CryptoStatus.VerificationFailed, crypto.CryptoError);
        }

        [Fact]
        public void ExpiredCertificatePassesOnlyWhenExpiryIsIgnored()
        {
            // A notAfter of yesterday makes the leaf run from a year and a day ago until
            // yesterday, still inside Root's span, which starts three years back.
            var jwt = LeafJwt(DateTimeOffset.Now.AddDays(-1));
            var crypto = WithRoots(Root);

            Assert.Null(crypto.GetClaimFromJwt(jwt, "public_key", true, false));
            Assert.Equal(CryptoStatus.ValidationFailed, crypto.CryptoError);
            // Setting the fourth argument to true lets the same JWT through.
            Assert.Equal("the-key", crypto.GetClaimFromJwt(jwt, "public_key", true, true));
        }
    }
}

/*
 * Checks the payload Utils.PrepareWirelessSettings builds for the printer: the settings become TLV
 * records, encrypted with RSA-OAEP and SHA-1 to the device's public key and base64 encoded, so
 * Decrypt undoes both with the matching private key. The key may come as a plain public key or
 * inside a signed JWT, whose certificate is checked against HpDeviceRootCertRegister unless the
 * last argument is false. Settings the rules reject are left out, and a bad SSID turns the whole
 * result into an empty string.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using SoldeTra.Printer;
using Xunit;

namespace SoldeTra.Tests
{
    [Collection("HpDeviceRootCertRegister")]
    public class WirelessPayloadTests
    {
        private static readonly RSA DeviceKey = RSA.Create(2048);

        private static TlvHelper.Tlv[] Decrypt(string payload)
        {
            var data = DeviceKey.Decrypt(Convert.FromBase64String(payload), RSAEncryptionPadding.OaepSHA1);
            return TlvHelper.ParseData(data).ToArray();
        }

        [Fact]
        public void PublicKeyPayloadCarriesEachSettingAsTlv()
        {
            var session = Guid.NewGuid();

            var tlvs = Decrypt(Utils.PrepareWirelessSettings(TestKeys.PublicKey(DeviceKey), "HomeNet", "s3cret", session, "1234", 120, 300, "en"));

            // Types 0 to 6 come in fixed order: SSID, password, PIN, session, the two timeouts and
            // the language.
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6 }, tlvs.Select(tlv => tlv.TlvType));
            Assert.Equal("HomeNet", tlvs[0].AsUTF8String());
            Assert.Equal("s3cret", tlvs[1].AsUTF8String());
            Assert.Equal("1234", tlvs[2].AsUTF8String());
            // The session GUID is written in big-endian byte order, which ToByteArray(true) gives.
            Assert.Equal(session.ToByteArray(true), tlvs[3].AsBytes());
            // Each timeout is two bytes, low byte first: 120 is 120,0, and 300 is 44 + 1 × 256, so
            // 44,1.
            Assert.Equal(new byte[] { 120, 0 }, tlvs[4].AsBytes());
            Assert.Equal(new byte[] { 44, 1 }, tlvs[5].AsBytes());
            Assert.Equal("en", tlvs[6].AsUTF8String());
        }

        [Fact]
        public void PayloadRulesLeaveOutOrRefuseSettings()
        {
            var publicKey = TestKeys.PublicKey(DeviceKey);

            // Timeouts of 14 and 301 and the three-letter "eng" are all left out, leaving only
            // types 0 to 3.
            var tlvs = Decrypt(Utils.PrepareWirelessSettings(publicKey, "HomeNet", "s3cret", Guid.NewGuid(), "1234", 14, 301, "eng"));

            Assert.Equal(new byte[] { 0, 1, 2, 3 }, tlvs.Select(tlv => tlv.TlvType));
            // An empty SSID, or one of 33 characters, makes the whole call return an empty string.
            Assert.Equal("", Utils.PrepareWirelessSettings(publicKey, "", "s3cret", Guid.NewGuid(), "1234", 120, 120, "en"));
            Assert.Equal("", Utils.PrepareWirelessSettings(publicKey, new string('s', 33), "s3cret", Guid.NewGuid(), "1234", 120, 120, "en"));
        }

        [Fact]
        public void TlvReadingRefusesOverlongData()
        {
            // The record declares five bytes of value but only two follow, so parsing yields no
            // records.
            Assert.Empty(TlvHelper.ParseData(new byte[] { 0, 5, 1, 2 }));
            // A 256-byte value is refused when the record is built, one more than the largest
            // number a single byte holds.
            Assert.Throws<InvalidOperationException>(() => TlvHelper.Create(0, new byte[256]));
        }

        [Fact]
        public void SignedJwtPayloadNeedsATrustedCertificateUnlessNotValidated()
        {
            var certKey = RSA.Create(2048);
            // The JWT carries certKey's self-signed certificate, which is never registered, and
            // DeviceKey's public key as its claim.
            var jwt = StandInPrinter.SignedJwt(certKey, TestKeys.Root(certKey), TestKeys.PublicKey(DeviceKey));

            // With validation on, the unregistered certificate empties the result; with it off,
            // the key from the claim is used.
            Assert.Equal("", Utils.PrepareWirelessSettings(jwt, "HomeNet", "s3cret", Guid.NewGuid(), "1234", 120, 120, "en", true));
            var tlvs = Decrypt(Utils.PrepareWirelessSettings(jwt, "HomeNet", "s3cret", Guid.NewGuid(), "1234", 120, 120, "en", false));
            Assert.Equal("HomeNet", tlvs[0].AsUTF8String());
            tlvs = Decrypt(Utils.PrepareWirelessSettings(jwt, "OpenNet", null, Guid.NewGuid(), "1234", 120, 120, "en", false));
            // A null password leaves out type 1 only.
            Assert.Equal(new byte[] { 0, 2, 3, 4, 5, 6 }, tlvs.Select(tlv => tlv.TlvType));
        }
    }
}

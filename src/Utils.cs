/*
 * Produces an encrypted, base64-encoded wireless setup blob for a device. Both
 * PrepareWirelessSettings overloads reset the shared root-certificate register to two printer
 * roots and turn the text inputs into UTF-8. They build TLV records with CreateNetworkConfigData
 * and encrypt the serialized bytes with a public key. The first overload takes that key from the
 * public_key claim of a JWT, while the second receives it directly. A missing JWT, key or SSID, or
 * an SSID the record builder rejects, gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SoldeTra
{
    public static class Utils
    {
        /// <summary>
        /// Because the other overload needs no default argument, an eight-argument call binds to it
        /// and passes the token on as a public key; this overload is chosen only when validateCert
        /// is given explicitly.
        /// </summary>
        public static string PrepareWirelessSettings(string jwt, string ssid, string password,
            Guid sessionId, string pin, int pbTimeout, int configTimeout, string language, bool validateCert = true)
        {
            #region Set printer root certs
            
            // This runs before any checks, so even a call that returns empty replaces the
            // register's contents; clearing first keeps repeated calls from piling up duplicates.
            HpDeviceRootCertRegister.Singleton.ClearCerts();
            HpDeviceRootCertRegister.Singleton.AddCerts(new string[] { CommonConventions.PRINTER_ROOT_CERT, CommonConventions.PRINTER_ROOT_CERT2 });

            #endregion

            #region params check


            // A null password is sent as empty; pin and language stay null when empty, and
            // CreateNetworkConfigData then leaves out their records.
            if (string.IsNullOrEmpty(jwt) || string.IsNullOrEmpty(ssid))
            {
                return string.Empty;
            }
            var ssidBytes = Encoding.UTF8.GetBytes(ssid);
            var passwordBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
            byte[] pinBytes = null;
            if (!string.IsNullOrEmpty(pin))
            {
                pinBytes = Encoding.UTF8.GetBytes(pin);
            }

            byte[] languageBytes = null;
            if (!string.IsNullOrEmpty(language))
            {
                languageBytes = Encoding.UTF8.GetBytes(language);
            }

            #endregion

            #region get public_key claim

            var cryptoHelper = new CryptoGraphicUtils();
            // validate jwt with public key
            var publicKeyInDevice = cryptoHelper.GetClaimFromJwt(jwt, "public_key", validateCert, false);
            // A missing or empty public_key claim yields an empty result.
            if (string.IsNullOrEmpty(publicKeyInDevice))
            {
                return string.Empty;
            }

            #endregion get public_key claim

            var data = CreateNetworkConfigData(
                ssidBytes,
                passwordBytes,
                pinBytes,
                sessionId,
                pbTimeout, // action timeout: 15 - 300
                configTimeout,
                languageBytes);
            
            // Null when the UTF-8 SSID is over 32 bytes: 11 characters of 3 bytes each give 33, so
            // even a short non-ASCII SSID can fail.
            if (data == null){
                return string.Empty;
            }
            return Convert.ToBase64String(cryptoHelper.Encrypt(publicKeyInDevice, data.ToArray()));
        }

        /// <summary>
        /// Send network configuration data byte array 
        /// at Device(Peripherals)    for in app wireless configuration without cloud solution
        /// </summary>
        /// <param name="publicKey">
        /// please request public key from Device(Peripherals) 
        /// </param>
        /// <param name="ssid">ssid of AP</param>
        /// <param name="password">ssid password</param>
        /// <param name="sessionId">guid, which will return in NewNetworkInfo event. It can be used to check if given event has any coorespondence to current process</param>
        /// <param name="pin">For AP connection</param>
        /// <param name="pbTimeout">15-300</param>
        /// <param name="configTimeout">15-300</param>
        /// <param name="language">Provides device display language customization
        /// "en" -English, "fr" -French-Canada, "es" -Mexico/SPANISH</param>
        /// <returns>network config data in base64 string</returns>
        public static string PrepareWirelessSettings(string publicKey, string ssid, string password,
            Guid sessionId, string pin, int pbTimeout, int configTimeout, string language)
        {
            #region Set printer root certs
            
            HpDeviceRootCertRegister.Singleton.ClearCerts();
            HpDeviceRootCertRegister.Singleton.AddCerts(new string[] { CommonConventions.PRINTER_ROOT_CERT, CommonConventions.PRINTER_ROOT_CERT2 });

            #endregion

            #region params check

            // The key goes to Encrypt as given, with no claim extraction.
            if (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(ssid))
            {
                return string.Empty;
            }
            var ssidBytes = Encoding.UTF8.GetBytes(ssid);
            var passwordBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
            byte[] pinBytes = null;
            if (!string.IsNullOrEmpty(pin))
            {
                pinBytes = Encoding.UTF8.GetBytes(pin);
            }

            byte[] languageBytes = null;
            if (!string.IsNullOrEmpty(language))
            {
                languageBytes = Encoding.UTF8.GetBytes(language);
            }

            #endregion
            
            var cryptoHelper = new CryptoGraphicUtils();
            var data = CreateNetworkConfigData(
                ssidBytes,
                passwordBytes,
                pinBytes,
                sessionId,
                pbTimeout, // action timeout: 15 - 300
                configTimeout,
                languageBytes);
            if (data == null){
                return string.Empty;
            }
            return Convert.ToBase64String(cryptoHelper.Encrypt(publicKey, data.ToArray()));
        }

        /// <summary>
        /// Only the SSID record is required; any other value outside its range is left out rather
        /// than rejected, so a 65-byte passphrase yields a configuration with no record 1.
        /// </summary>
        private static List<byte> CreateNetworkConfigData(
            byte[] ssid, byte[] passphrase, byte[] pin, Guid sessionUuid, int pbTimeout, int configTimeout, byte[] language)
        {
            if (ssid == null || ssid.Length == 0 || ssid.Length > 32){
                return null;
            }
            var tlvList = new List<TlvHelper.Tlv>();
            var tlv = TlvHelper.Create(0, ssid);
            tlvList.Add(tlv);
            if (passphrase != null && passphrase.Length > 0 && passphrase.Length <= 64) {
                var tlv1 = TlvHelper.Create(1, passphrase);
                tlvList.Add(tlv1);
            }
            if (pin != null && pin.Length > 0 && pin.Length <= 32) {
                var tlv2 = TlvHelper.Create(2, pin);
                tlvList.Add(tlv2);
            }
            if (sessionUuid != Guid.Empty) {
                // ToByteArray stores the first three Guid fields little-endian; reversing bytes
                // 0–3, 4–5 and 6–7 gives the order of the Guid's text form, so
                // 00112233-4455-6677-... comes out as 00 11 22 33 44 55 66 77 ...
                var uuidOriginalBytes = sessionUuid.ToByteArray();
                if (uuidOriginalBytes.Length == 16) {
                    // following the example configuration data format
                    var uuidBytes = new byte[]{
                        uuidOriginalBytes[3], uuidOriginalBytes[2], uuidOriginalBytes[1], uuidOriginalBytes[0], // 4
                        uuidOriginalBytes[5], uuidOriginalBytes[4], uuidOriginalBytes[7], uuidOriginalBytes[6], // 4
                        uuidOriginalBytes[8], uuidOriginalBytes[9], uuidOriginalBytes[10], uuidOriginalBytes[11], uuidOriginalBytes[12], uuidOriginalBytes[13], uuidOriginalBytes[14], uuidOriginalBytes[15]  //8
                    };
                    var tlv3 = TlvHelper.Create(3, uuidBytes);
                    tlvList.Add(tlv3);
                }
            }
            // Out-of-range values are omitted, not clamped; the value is written low byte first,
            // so 300 (0x012C) becomes 2C 01.
            if (pbTimeout >= 15 && pbTimeout <= 300) {
                var tlv4 = TlvHelper.Create(4, new byte[] {
                    (byte)((pbTimeout) & 0xFF),
                    (byte)((pbTimeout >> 8) & 0xFF)
                });
                tlvList.Add(tlv4);
            }
            // Same two-byte little-endian layout; 15 becomes 0F 00.
            if (configTimeout >= 15 && configTimeout <= 300) {
                var tlv5 = TlvHelper.Create(5, new byte[] {
                    (byte)((configTimeout) & 0xFF),
                    (byte)((configTimeout >> 8) & 0xFF)
                });
                tlvList.Add(tlv5);
            }
            // Only a two-byte code is kept: "en" is sent, "es-MX" is dropped.
            if (language != null && language.Length > 0 && language.Length == 2) {
                var tlv6 = TlvHelper.Create(6, language);
                tlvList.Add(tlv6);
            }
            // Records come out in type order 0 to 6, each as type, length, value.
            return TlvHelper.Serialize(tlvList);
        }
    }
}

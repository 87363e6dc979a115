using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SoldeTra
{
    public static class Utils
    {
        private const string RootCertWet2g = "MIIC8zCCAdugAwIBAgIOAVOfB9lMMaJdCzh+jZ0wDQYJKoZIhvcNAQELBQAwJDEiMCAGA1UEAxMZcGNsLUQwMjAtc2VjdXJlLWNhLmhwLmNvbTAeFw0xNjAzMjIwMDAwMDBaFw0zNjAzMjIwMDAwMDBaMCQxIjAgBgNVBAMTGXBjbC1EMDIwLXNlY3VyZS1jYS5ocC5jb20wggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDeELb2RWGys/dwK3Noh199JvsuuF/1M2qau20ZgYT981yG4tqMrMHYkMgMOjBaOyR4Rwc8wG8eImjmurK60up7CSwrMSFNcN5wm2aggB9e5/najMpLYGDnCC4AyLdECCdx1jNVeUozN7rqbHgtJDmnfFYOACUjIIbpKTK4L5OooamMJDEOMFzL4khwePFE16gkmn3VW5jnhrKdcOMwQ9nCf+AYUWZC6iLkWUvIxusMF3uZqSgivOQp8vGhvPxLSqYfOW4ebEzRM/Sv+IuGr0BEq5cv6sXoI9pe9l09zLMVjO1hUYztBgelqURSDFiL51T0bRk9v9oNCJHd96tjqN6/AgMBAAGjIzAhMA8GA1UdEwEB/wQFMAMBAf8wDgYDVR0PAQH/BAQDAgIEMA0GCSqGSIb3DQEBCwUAA4IBAQAJ0k/R8azpoIP0UuqrpvtpKIWmNn5QEUNOvwwU10THTtD8zwHATOuKx5TT+8M+yKH7GLr1buftFSMJd+PY2b6jL1NdsDhLxArcQyThYbeiOtfjyzikRXBXoQ0QqJp+sldTYwe6+m/nP1X4APE7GeIZ7RIgHkkxs249ym05EeZ3ZZOqeKpj87fZ8cubtSAPfIdj0+1PaZ8TgBFx+wxOK8SW4Jdvj/Nun8pUs2KghyXHogYLEYSPGXsOcGJ0mTKecbnvuWNZHJy/lWhUS/qwHTAyi98fKAyWDn2WTWbQuttLpV06RU2qE0WQMslTV7q2360NosVC6Ejc2wAb7H/dRKwI";

        private const string RootCertWet5g = "MIIC8zCCAdugAwIBAgIOAVhs+qye5rlVM4HKGjgwDQYJKoZIhvcNAQELBQAwJDEiMCAGA1UEAxMZcGNsLUQwMjEtc2VjdXJlLWNhLmhwLmNvbTAeFw0xNjExMTYwMDAwMDBaFw0yNjExMTYwMDAwMDBaMCQxIjAgBgNVBAMTGXBjbC1EMDIxLXNlY3VyZS1jYS5ocC5jb20wggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCvUvj0Nk7kd+Gt5bhxomgu9qBj1RLMR2+zfP+5CpQD2VIKHfo2X13DaSzivz2sPEzoMaVjdZqh+joPOcNH/6roHaC2vGuF5ZkwrM5I8TbedITAXqy54cZyQuOtnG0NK/Jo5IQmorL8lruax0s2gP1jlOBLjtZu8GG3PHHhhg1Q9qIfoGabj6+JDlHR4Mxk11jDmoHlUo7JovmdewOU7wK+BUMIehwK09pPrP9vjVbA5CYTfCdk3Ab5Vbuij8Yd7j6Y0XRe1qOSLZxLi0u7u8klU8gZZ5EE6AIRpunjSFyEM7LflvWWH6g2aSCM5+8B+vWNPmdj4CLozgBxY3Go7SjtAgMBAAGjIzAhMA8GA1UdEwEB/wQFMAMBAf8wDgYDVR0PAQH/BAQDAgIEMA0GCSqGSIb3DQEBCwUAA4IBAQBlLr39+7NF302fWzOYZWgUhUPMJHY8vD8yrt3t+QfWynEnLhpuNTOlFuc/N8qc+iINvyTqq50+bvthHYAHvd7ymSsqpjD9rzNQlvKHJK5Ll/alkMNv/TMsHHqP3z+CUR3hb7AEmq4ZlXPvuDFjDstcn3oCV7CWvGPQK2lkpswZhMNhMQXVXl1KXb2o9uaUVZTy7nhakJ0gG0nMpja0CNMl9FHygSkF+mbWqtm8gKfC/aHDma42j/5hc4A6HoT07aKzCeRV3+ZuaevOHMnhHKnRKkwNU9BrC58gC1YU0W6KxkT0OH+AxxZP9iY4vClZ733zQWB0z34mehBDan3OssNG";

        public static string PrepareWirelessSettings(string jwt, string ssid, string password,
            Guid sessionId, string pin, int pbTimeout, int configTimeout, string language, bool validateCert = true)
        {
            #region Set Wet2g/5g certs
            
            HpDeviceRootCertRegister.Singleton.ClearCerts();
            HpDeviceRootCertRegister.Singleton.AddCerts(new string[] { RootCertWet2g, RootCertWet5g });

            #endregion

            #region params check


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
            #region Set Wet2g/5g certs
            
            HpDeviceRootCertRegister.Singleton.ClearCerts();
            HpDeviceRootCertRegister.Singleton.AddCerts(new string[] { RootCertWet2g, RootCertWet5g });

            #endregion

            #region params check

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

        private static List<byte> CreateNetworkConfigData(
            byte[] ssid, byte[] passphrase, byte[] pin, Guid sessionUuid, int pbTimeout, int configTimeout, byte[] languauge)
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
            if (pbTimeout >= 15 && pbTimeout <= 300) {
                var tlv4 = TlvHelper.Create(4, new byte[] {
                    (byte)((pbTimeout) & 0xFF),
                    (byte)((pbTimeout >> 8) & 0xFF)
                });
                tlvList.Add(tlv4);
            }
            if (configTimeout >= 15 && configTimeout <= 300) {
                var tlv5 = TlvHelper.Create(5, new byte[] {
                    (byte)((configTimeout) & 0xFF),
                    (byte)((configTimeout >> 8) & 0xFF)
                });
                tlvList.Add(tlv5);
            }
            if (languauge != null && languauge.Length > 0 && languauge.Length == 2) {
                var tlv6 = TlvHelper.Create(6, languauge);
                tlvList.Add(tlv6);
            }
            return TlvHelper.Serialize(tlvList);
        }
    }
}

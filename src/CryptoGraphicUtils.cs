/*
 * Encrypts bytes with an RSA public key given as base64 text, and reads one claim out of a JWT,
 * optionally after checking its certificate and signature. GetClaimFromJwt parses the header and
 * payload, loads the first x5c certificate and tries it against each root from
 * HpDeviceRootCertRegister.Singleton through ValidateCertificate. It then exports the
 * certificate's key as base64 PKCS#1 text for VerifyJWS, which rebuilds the key through
 * ReadRsaPublicKey and checks an RS256 signature with BouncyCastle. Every return of
 * GetClaimFromJwt leaves its outcome in CryptoError, so callers read that property after each
 * call.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Com.HP.App.HPTools.LogTools;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using System.IO;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Newtonsoft.Json.Linq;
using System.Text;

namespace SoldeTra
{
    public class CryptoGraphicUtils
    {
        /// <summary>
        /// GetClaimFromJwt sets this on each return: NoError or ValidationSuccess on success, and
        /// ValidationFailed or VerificationFailed otherwise. It keeps the last call's value, and
        /// Encrypt never touches it.
        /// </summary>
        public CryptoStatus CryptoError { get; set; }
        private readonly ILogger _logger;
        public CryptoGraphicUtils()
        {
            _logger = new HPLogger(true);
        }

        // encrypt
        public byte[] Encrypt(string pemText, byte[] data)
        {
            // Text that starts with this fixed 32-character prefix has those 32 characters cut,
            // and the rest is read under the "RSA PUBLIC KEY" armour added below. ReadRsaPublicKey
            // does the same.
            if (pemText.StartsWith("MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8A"))
            {
                pemText = pemText.Substring(32);
            }
            using(var sr = new StringReader("-----BEGIN RSA PUBLIC KEY-----\n" + pemText + "\n-----END RSA PUBLIC KEY-----\n"))
            {
                var pemReader = new PemReader(sr);
                var keyParameter = pemReader.ReadObject() as RsaKeyParameters;
                using RSA rsa = RSA.Create();
                // ToByteArrayUnsigned gives big-endian bytes with no sign byte, which is the form
                // RSAParameters expects for Modulus and Exponent.
                RSAParameters rsaParameters = new RSAParameters
                {
                    Modulus = keyParameter.Modulus.ToByteArrayUnsigned(),
                    Exponent = keyParameter.Exponent.ToByteArrayUnsigned()
                };
                rsa.ImportParameters(rsaParameters);
                // OAEP with SHA-1 limits the input to the modulus size minus 42 bytes, so a
                // 2048-bit key (256 bytes) takes at most 214 bytes of data.
                return rsa.Encrypt(data, RSAEncryptionPadding.OaepSHA1);
            }
        }


        /// <summary>
        /// Returns the claim named claimName from the JWT's payload, or null on any failure, and
        /// sets CryptoError. With validateCert, the first certificate of the header's x5c must
        /// chain to a root of HpDeviceRootCertRegister (else ValidationFailed, and the JWT is
        /// recorded there) and its key must verify the signature (else VerificationFailed). A
        /// token that can't be read, or has no such claim, gives VerificationFailed.
        /// </summary>
        public string GetClaimFromJwt(string jwt, string claimName, bool validateCert, bool ignoreExpiry)
        {
            string claim;
            X509Certificate2 cert = null;
            try
            {
                // Any exception in this block, such as a failed split, base64url decode or JSON
                // parse, lands in the catch below and gives VerificationFailed, never
                // ValidationFailed.
                string[] jwtParts = jwt.Split('.');
                if (jwtParts.Length != 3)
                {
                    throw new FormatException("A JWT has three parts.");
                }
                JObject jwsHeader = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(jwtParts[0])));
                JObject jwsPayload = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(jwtParts[1])));
                // A missing claim throws here, so it is reported the same way as a malformed
                // token. A claim that is an object or an array comes back as its JSON text.
                claim = jwsPayload[claimName]?.ToString() ?? throw new FormatException($"The JWT has no claim {claimName}.");
                // Only the first x5c entry is used. When validateCert is true and the header has
                // no x5c, cert stays null and the check below gives ValidationFailed.
                var x5c = (jwsHeader["x5c"] as JArray)?.First?.ToString();
                if (validateCert && x5c != null)
                {
                    cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(x5c));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"The JWT can't be read: {ex.Message}");
                CryptoError = CryptoStatus.VerificationFailed;
                return null;
            }

            // This stays null when validateCert is false, and VerifyJWS then skips the signature
            // check, so the key is never read.
            string verifyKey = null;
            if (validateCert)
            {
                // A null cert is allowed here, because the using statement skips disposal when the
                // value is null.
                using (cert)
                {
                    // Any stops at the first root that validates, so roots later in the register
                    // are not tried.
                    if (cert == null || !HpDeviceRootCertRegister.Singleton.GetCertificates().Any(root => ValidateCertificate(cert, root, ignoreExpiry)))
                    {
                        CryptoError = CryptoStatus.ValidationFailed;
                        HpDeviceRootCertRegister.Singleton.AddFailedValidateJwt(jwt, cert == null ? "The JWT carries no certificate" : $"{cert.Subject} chains to no trusted root");
                        return null;
                    }
                    using (var rsa = cert.GetRSAPublicKey())
                    {
                        // ExportRSAPublicKey writes a PKCS#1 RSAPublicKey, which is what
                        // ReadRsaPublicKey expects once the text is wrapped as "RSA PUBLIC KEY".
                        verifyKey = Convert.ToBase64String(rsa.ExportRSAPublicKey());
                    }
                }
            }

            try
            {
                // Even without validation, the payload must carry a non-empty public_key claim. A
                // missing one throws inside VerifyJWS and an empty one fails this test, and both
                // give VerificationFailed.
                if (string.IsNullOrEmpty(VerifyJWS(jwt, verifyKey, validateCert)))
                {
                    CryptoError = CryptoStatus.VerificationFailed;
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"The JWT can't be verified: {ex.Message}");
                CryptoError = CryptoStatus.VerificationFailed;
                return null;
            }
            // On success, ValidationSuccess marks a checked certificate and NoError marks an
            // unchecked read.
            CryptoError = validateCert ? CryptoStatus.ValidationSuccess : CryptoStatus.NoError;
            return claim;
        }

        /// <summary>
        /// derRoot is one base64 DER certificate. The method returns true only when the chain
        /// builds and includes that exact root.
        /// </summary>
        bool ValidateCertificate(X509Certificate2 certTarget, string derRoot, bool ignoreExpiry = false)
        {
            using (var certRoot = new X509Certificate2(Convert.FromBase64String(derRoot)))
            {
                // Create and configure the chain
                using (var chain = new X509Chain())
                {
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                    // AllowUnknownCertificateAuthority lets a chain build even when it ends in a
                    // root absent from the machine's trust store. That is why the thumbprint check
                    // below is needed to tie success to this particular root.
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                    // With ignoreExpiry, a certificate outside its validity period at the
                    // verification time still passes.
                    if (ignoreExpiry)
                    {
                        chain.ChainPolicy.VerificationFlags |= X509VerificationFlags.IgnoreCtlNotTimeValid | X509VerificationFlags.IgnoreNotTimeValid;
                    }
                    chain.ChainPolicy.VerificationTime = DateTime.Now;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0);
                    // ExtraStore offers the root to the chain builder without installing it in any
                    // system store.
                    chain.ChainPolicy.ExtraStore.Add(certRoot);
                    var result = chain.Build(certTarget);
                    if (result)
                    {
                        // Base by chain validation, however we still need to ensure the chain contains the root we want to verify against
                        result = chain.ChainElements.Cast<X509ChainElement>().Any(x => x.Certificate.Thumbprint == certRoot.Thumbprint);
                    }
                    _logger.LogInfo($"Validate postcard against {certRoot.Subject} = {result}");
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns the payload's public_key text. When verify is true, it returns an empty string
        /// if the algorithm, key or signature check fails. It splits the token again and relies on
        /// the three parts the caller already checked.
        /// </summary>
        static string VerifyJWS(string token, string key, bool verify)
        {
            string[] jwtParts = token.Split('.');
            string base64Header = jwtParts[0];
            string base64Payload = jwtParts[1];
            var signature = Base64UrlDecode(jwtParts[2]);
            JObject jwsHeader = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(base64Header)));
            JObject jwsPayload = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(base64Payload)));

            if (verify)
            {
                // The signed input is the header and payload exactly as they appear in the token,
                // so no re-encoding can change the bytes.
                var signedBytes = Encoding.UTF8.GetBytes(base64Header + "." + base64Payload);

                // Only RS256 is accepted, and any other alg value, or none at all, makes the check
                // fail.
                if ((string)jwsHeader["alg"] != "RS256")
                {
                    return string.Empty;
                }

                // key is non-null here, because the caller sets it whenever it passes verify as
                // true.
                var verifyKey = ReadRsaPublicKey(key);
                if (verifyKey == null)
                {
                    return string.Empty;
                }

                ISigner signer = SignerUtilities.GetSigner("SHA256withRSA");
                signer.Init(false, verifyKey);
                signer.BlockUpdate(signedBytes, 0, signedBytes.Length);

                if (!signer.VerifySignature(signature))
                {
                    return string.Empty;
                }
            }
            // A payload without public_key throws here, and GetClaimFromJwt catches the exception.
            return jwsPayload["public_key"].ToString();

        }

        /// <summary>
        /// Returns null when the text doesn't parse as a PKCS#1 RSA public key object.
        /// </summary>
        private static RsaKeyParameters ReadRsaPublicKey(string pemText)
        {
            if (pemText.StartsWith("MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8A"))
            {
                pemText = pemText.Substring(32);
            }
            using (var sr = new StringReader("-----BEGIN RSA PUBLIC KEY-----\n" + pemText + "\n-----END RSA PUBLIC KEY-----\n"))
            {
                return new PemReader(sr).ReadObject() as RsaKeyParameters;
            }
        }

        /// <summary>
        /// Converts the text's UTF-8 bytes to standard base64, then swaps the two characters that
        /// differ in base64url and drops the padding.
        /// </summary>
        static string Base64UrlEncode(string input)
        {
            var inputBytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(inputBytes)
                .Replace('+', '-') // 62nd char of encoding
                .Replace('/', '_') // 63rd char of encoding
                .Replace("=", "");

        }

        static byte[] Base64UrlDecode(String arg)
        {
            String s = arg;
            s = s.Replace('-', '+');
            s = s.Replace('_', '/');
            // Base64url drops padding, so it is restored from the length. For example, "eyJ" has
            // length 3, gets one "=", and decodes to the two bytes of {".
            switch (s.Length % 4)
            {
                case 0:
                    break;

                case 2:
                    s += "==";
                    break;

                case 3:
                    s += "=";
                    break;

                // A remainder of 1 can't come from any byte count, because base64 groups of 2, 3
                // or 4 characters hold 1, 2 or 3 bytes.
                default:
                    throw new System.Exception("Illegal base64url string!");
            }
            return Convert.FromBase64String(s);
        }
    }
}

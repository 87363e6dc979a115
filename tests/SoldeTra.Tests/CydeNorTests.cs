/*
 * Drives CydeNor against the StandInPrinter behind each class fixture, over HTTP to a loopback
 * address, and checks what the printer's CDM endpoints give back: wireless setup, resource reads,
 * pushbutton and PIN authentication, service discovery, raw requests and address fallback. Each
 * test builds a fresh CydeNor, but all tests of a class share one printer, so a setting one test
 * changes stays changed for the next; each check reads back only values its own test has just set.
 * GetCDMResources only reports success, and the data it reads lands in properties of the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CDMBaseObjects;
using Com.HP.App.Device.Communication;
using Xunit;

namespace SoldeTra.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another and never at the same time, and
    /// the classes that clear and refill HpDeviceRootCertRegister share this one.
    /// </summary>
    [Collection("HpDeviceRootCertRegister")]
    public class CydeNorTests : IClassFixture<NetworkPrinter>
    {
        /// <summary>
        /// The same PIN the fixture's printer was built with, so calls that need it are accepted.
        /// </summary>
        private const string Pin = PrinterFixture.Pin;
        private readonly NetworkPrinter _printer;

        public CydeNorTests(NetworkPrinter printer)
        {
            _printer = printer;
        }

        [Fact]
        public void WirelessSetUpReachesThePrinter()
        {
            var device = _printer.Device();

            // The signed key is fetched first because the calls below take it from
            // AwcSignedPublicKey, where GetCDMResources stores it.
            Assert.True(device.GetCDMResources(ResourceName.SignedPublicKey, -1, null));
            var signedPublicKey = device.AwcSignedPublicKey.signedPublicKey;
            // The certificate check on the key fails, yet the configuration below is still
            // accepted with that same key.
            Assert.False(device.ValidateCertificate(signedPublicKey));
            Assert.True(device.SetCDMWirelessConfiguration(signedPublicKey, "HomeNet", "s3cret", Guid.NewGuid(), Pin, 120, 120, "en"));
            Assert.Contains("\"ssid\":\"HomeNet\"", device.GetCDMData("/cdm/awc/v1/state"));
            // A null password still succeeds, and the state then shows the second SSID, so each
            // call replaces the one before.
            Assert.True(device.SetCDMWirelessConfiguration(signedPublicKey, "OpenNet", null, Guid.NewGuid(), Pin, 120, 120, "en"));
            Assert.Contains("\"ssid\":\"OpenNet\"", device.GetCDMData("/cdm/awc/v1/state"));
        }

        [Fact]
        public void EachCdmResourceIsRead()
        {
            var device = _printer.Device();

            // Each read returns true and fills the matching property checked below.
            Assert.True(device.GetCDMResources(ResourceName.Capabilities, -1, null));
            Assert.True(device.GetCDMResources(ResourceName.PrinterDiscovery, -1, null));
            Assert.True(device.GetCDMResources(ResourceName.State, -1, null));
            Assert.True(device.GetCDMResources(ResourceName.RemoteAuthCapabilities, -1, null));
            Assert.True(device.GetCDMResources(ResourceName.RemoteAuthConfig, -1, null));
            Assert.True(device.GetCDMResources(ResourceName.DeviceAdminConfig, -1, null));
            Assert.NotNull(device.AwcCapabilities);
            Assert.NotNull(device.AwcPrinterDiscovery);
            Assert.NotNull(device.AwcState);
            // NetworkPrinter is built with oauth2Supported false, and no admin password is ever
            // set on it, since CydeNorAdminPasswordTests changes only its own printer.
            Assert.False(device.RemoteCapabilities.oauth2Supported);
            Assert.NotNull(device.RemoteConfig.pushbuttonEnabled);
            Assert.False(device.DeviceAdminConfig.passwordSet);

            // An unknown session id makes the read return false, and the printer's status code is
            // kept in CdmApiStatus.
            Assert.False(device.GetCDMResources(ResourceName.RemoteAuthPushbuttonStatus, -1, "no-such-session"));
            Assert.Equal("404", device.CdmApiStatus);
        }

        [Fact]
        public void PushButtonGivesACodeThatBuysAToken()
        {
            var device = _printer.Device();
            // Capabilities are read before a session is started, as in the OAuth2 test; the result
            // is not checked.
            device.GetCDMResources(ResourceName.RemoteAuthCapabilities, -1, null);

            // The int overload starts a session with timeout 60, which the raw response kept in
            // CdmApiResponse echoes.
            var session = device.SetCDMPushButton(60, -1);
            Assert.Contains("\"pushbuttonTimeout\":60", device.CdmApiResponse.ResponseStringData);
            // The string overload looks up an existing session and returns the same id.
            Assert.Equal(session.pushbuttonSessionId, device.SetCDMPushButton(session.pushbuttonSessionId, -1).pushbuttonSessionId);
            Assert.True(device.GetCDMResources(ResourceName.RemoteAuthPushbuttonStatus, -1, session.pushbuttonSessionId));
            var code = device.RemotePushbuttonStatus.code;

            // The code from the status read is traded for a token; a made-up code gives null
            // rather than an exception.
            Assert.False(string.IsNullOrEmpty(device.SetCDMToken(CDMGrantType.authorization_code, code, -1).accessToken));
            Assert.Null(device.SetCDMToken(CDMGrantType.authorization_code, "wrong-code", -1));
        }

        [Fact]
        public void RemoteAuthenticationConfigAndTokensNeedThePin()
        {
            var device = _printer.Device();

            // Turning pushbutton off with the PIN succeeds, and the config read back holds the
            // string "false", not a bool.
            Assert.True(device.SetCDMRemoteAuthenticationConfig(false, Pin, -1));
            Assert.True(device.GetCDMResources(ResourceName.RemoteAuthConfig, -1, null));
            Assert.Equal("false", device.RemoteConfig.pushbuttonEnabled);
            // Both forms of token deletion succeed with the PIN and, with a wrong PIN, return
            // false rather than throwing.
            Assert.True(device.DeleteCDMToken(true, Pin, -1));
            Assert.True(device.DeleteCDMToken(false, Pin, -1));

            Assert.False(device.DeleteCDMToken(true, "wrong-pin", -1));
            Assert.False(device.DeleteCDMToken(false, "wrong-pin", -1));
        }

        [Fact]
        public void CdmDiscoveryListsTheServices()
        {
            var device = _printer.Device();

            Assert.True(device.IsDeviceSupportsCDMInterfaces());
            // Passing null returns the whole service list, searched here by each service's
            // serviceGun string.
            var services = device.IsDeviceSupportsCDMs(null).services.Select(service => service.serviceGun).ToList();
            Assert.Contains("cdm.service.awc.version.1", services);
            // The single-service check is true for a listed id and false for one that is not
            // listed.
            Assert.True(device.IsDeviceSupportsCDM("cdm.service.awc.version.1"));
            Assert.False(device.IsDeviceSupportsCDM("cdm.service.none.version.1"));
        }

        [Fact]
        public void RawReadsAndRequestsReachThePrinter()
        {
            var device = _printer.Device();

            Assert.Contains("\"version\"", device.GetCDMData("/cdm/awc/v1/capabilities"));
            // A path the printer doesn't know gives an empty string, not null, and the 404 is kept
            // in CdmApiStatus.
            Assert.Equal("", device.GetCDMData("/cdm/awc/v1/nothing"));
            Assert.Equal("404", device.CdmApiStatus);

            // The responses come back in the order of the requests, so the codes line up as 200
            // then 404.
            var responses = device.MultipleHttpGetRequests(new List<HttpRequest>
            {
                new HttpRequest("/cdm/awc/v1/capabilities", HttpRequest.MethodFilter.GET),
                new HttpRequest("/cdm/awc/v1/nothing", HttpRequest.MethodFilter.GET)
            });
            Assert.Equal(new[] { "200", "404" }, responses.Select(response => response.ResponseCode));

            // The PATCH carries the PIN in the request's Password, and the loop ends on "true",
            // which leaves pushbutton enabled on the shared printer.
            foreach (var enabled in new[] { "false", "true" })
            {
                var patch = new HttpRequest("/cdm/remoteAuthentication/v1/config", "{\"pushbuttonEnabled\":\"" + enabled + "\"}", HttpRequest.MethodFilter.PATCH) { Password = Pin };
                Assert.Equal("200", device.HttpPatchRequest(patch).ResponseCode);
                Assert.Contains("\"pushbuttonEnabled\":\"" + enabled + "\"", device.GetCDMData("/cdm/remoteAuthentication/v1/config"));
            }
        }

        [Fact]
        public void UnreachableAddressIsReplacedByTheNextThatAnswers()
        {
            var communication = new HttpWebCommunication(PrinterFixture.Logger) { Address = "127.0.0.9", AddressList = new List<string> { "127.0.0.9", _printer.Address } };
            var device = new CydeNor(PrinterFixture.Logger) { HttpCommunication = communication };
            var state = new HttpRequest("/cdm/awc/v1/state", HttpRequest.MethodFilter.GET);

            Assert.Equal("200", device.HttpGetRequest(state).ResponseCode);
            // The communication object is left holding the address that answered.
            Assert.Equal(_printer.Address, communication.Address);

            var nowhere = PrinterFixture.Device("127.0.0.9", new List<string> { "127.0.0.9", "127.0.0.10" });
            // When no address in the list answers, the request still returns a response, with code
            // "904", rather than throwing.
            Assert.Equal("904", nowhere.HttpGetRequest(state).ResponseCode);
        }
    }

    /// <summary>
    /// Runs against OAuth2Printer, built with oauth2Supported true, whose results fill the
    /// properties ending in dune, with access_token in place of accessToken.
    /// </summary>
    public class CydeNorOAuth2Tests : IClassFixture<OAuth2Printer>
    {
        private readonly OAuth2Printer _printer;

        public CydeNorOAuth2Tests(OAuth2Printer printer)
        {
            _printer = printer;
        }

        [Fact]
        public void OAuth2TokensComeForACodeOrThePin()
        {
            var device = _printer.Device();
            device.GetCDMResources(ResourceName.RemoteAuthCapabilities, -1, null);
            var session = device.SetCDMPushButton(60, -1);

            Assert.True(device.GetCDMResources(ResourceName.RemoteAuthPushbuttonStatus, -1, session.pushbuttonSessionId));
            var code = device.RemotePushbuttonStatusdune.code;
            Assert.False(string.IsNullOrEmpty(device.SetCDMTokensdune(CDMGrantType.authorization_code, code, -1).access_token));
            // The password grant takes the PIN directly, with no pushbutton code, and a wrong PIN
            // gives null.
            Assert.False(string.IsNullOrEmpty(device.SetCDMTokensdune(CDMGrantType.password, PrinterFixture.Pin, -1).access_token));
            Assert.Null(device.SetCDMTokensdune(CDMGrantType.password, "wrong-pin", -1));
        }
    }

    /// <summary>
    /// Uses its own AdminPrinter, so the new password never reaches the printers that other classes
    /// log in to with the PIN.
    /// </summary>
    public class CydeNorAdminPasswordTests : IClassFixture<AdminPrinter>
    {
        private readonly AdminPrinter _printer;

        public CydeNorAdminPasswordTests(AdminPrinter printer)
        {
            _printer = printer;
        }

        [Fact]
        public void NewAdminPasswordReplacesThePin()
        {
            var device = _printer.Device();
            // CDMSetAdminPasswordOnPrinter takes only the new password, and the current PIN is
            // given through DevicePassword before the call.
            device.DevicePassword = PrinterFixture.Pin;

            Assert.True(device.CDMSetAdminPasswordOnPrinter("n3w-password"));
            Assert.True(device.GetCDMResources(ResourceName.DeviceAdminConfig, -1, null));
            Assert.True(device.DeviceAdminConfig.passwordSet);
            // After the change the old PIN is refused and the new password is accepted for the
            // same call.
            Assert.False(device.SetCDMRemoteAuthenticationConfig(false, PrinterFixture.Pin, -1));
            Assert.True(device.SetCDMRemoteAuthenticationConfig(false, "n3w-password", -1));
        }
    }
}

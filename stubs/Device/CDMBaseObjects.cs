// Stand-in for the maker's CDM object assembly (CDMBaseObjects): the JSON classes that the library
// writes and reads, property names as the CDM interface spells them. Only the members that the
// library, its example or its tests use.
using System.Collections.Generic;

namespace CDMBaseObjects
{
    /// <summary>The CDM resources that the library reads.</summary>
    public enum ResourceName
    {
        Capabilities,
        SignedPublicKey,
        PrinterDiscovery,
        State,
        RemoteAuthCapabilities,
        RemoteAuthConfig,
        RemoteAuthPushbuttonStatus,
        DeviceAdminConfig
    }

    /// <summary>The grants a token is asked for with.</summary>
    public enum CDMGrantType
    {
        authorization_code,
        password
    }

    /// <summary>/cdm/awc/v1/capabilities.</summary>
    public class CDMAWCCapabilities
    {
    }

    /// <summary>/cdm/awc/v1/signedPublicKey.</summary>
    public class CDMAWCSignedPublicKey
    {
        /// <summary>The JWT that carries the printer's public key.</summary>
        public string signedPublicKey { get; set; }
    }

    /// <summary>The body of a PUT to /cdm/awc/v1/wirelessConfiguration.</summary>
    public class CDMAWCWirelessConfiguration
    {
        /// <summary>Version of the resource.</summary>
        public string version { get; set; }

        /// <summary>The encrypted network settings, base64.</summary>
        public string wirelessConfiguration { get; set; }
    }

    /// <summary>/cdm/awc/v1/printerDiscovery.</summary>
    public class CDMAWCPrinterDiscovery
    {
    }

    /// <summary>/cdm/awc/v1/state.</summary>
    public class CDMAWCState
    {
    }

    /// <summary>/cdm/remoteAuthentication/v1/capabilities.</summary>
    public class CDMRemoteAuthenticationCapabilities
    {
        /// <summary>Whether the printer issues OAuth2 tokens.</summary>
        public bool oauth2Supported { get; set; }
    }

    /// <summary>/cdm/remoteAuthentication/v1/config.</summary>
    public class CDMRemoteAuthenticationConfig
    {
        /// <summary>"true" or "false".</summary>
        public string pushbuttonEnabled { get; set; }
    }

    /// <summary>The body of a PUT to /cdm/remoteAuthentication/v1/config.</summary>
    public class CDMremoteAuthenticationConfigRequest
    {
        /// <summary>Version of the resource.</summary>
        public string version { get; set; }

        /// <summary>"true" or "false".</summary>
        public string pushbuttonEnabled { get; set; }
    }

    /// <summary>A push-button session.</summary>
    public class CDMRemoteAuthenticationPushButton
    {
        /// <summary>The session's id.</summary>
        public string pushbuttonSessionId { get; set; }
    }

    /// <summary>Opens a push-button session for a time-out.</summary>
    public class CDMRemoteAuthenticationPushButtonRequestByTimeOut
    {
        /// <summary>Version of the resource.</summary>
        public string version { get; set; }

        /// <summary>Seconds the button waits to be pressed.</summary>
        public int pushbuttonTimeout { get; set; }
    }

    /// <summary>Opens or resumes a push-button session by id.</summary>
    public class CDMRemoteAuthenticationPushButtonRequestBySessionId
    {
        /// <summary>Version of the resource.</summary>
        public string version { get; set; }

        /// <summary>The session's id.</summary>
        public string pushbuttonSessionId { get; set; }
    }

    /// <summary>A push-button session's status.</summary>
    public class CDMRemoteAuthenticationPushbuttonStatus
    {
        /// <summary>The authorization code once the button is pressed.</summary>
        public string code { get; set; }
    }

    /// <summary>A push-button session's status on a printer with OAuth2.</summary>
    public class CDMRemoteAuthenticationPushbuttonStatusdune
    {
        /// <summary>The authorization code once the button is pressed.</summary>
        public string code { get; set; }
    }

    /// <summary>A remote-authentication token.</summary>
    public class CDMRemoteAuthenticationToken
    {
    }

    /// <summary>The body of a POST to /cdm/remoteAuthentication/v1/tokens.</summary>
    public class CDMTokenRequest
    {
        /// <summary>Version of the resource.</summary>
        public string version { get; set; }

        /// <summary>A CDMGrantType name.</summary>
        public string grantType { get; set; }

        /// <summary>The authorization code, or the PIN.</summary>
        public string code { get; set; }
    }

    /// <summary>The answer to a token request.</summary>
    public class CDMTokenResponse
    {
        /// <summary>The token.</summary>
        public string accessToken { get; set; }
    }

    /// <summary>An OAuth2 token request with an authorization code.</summary>
    public class CDMTokenRequestsDune
    {
        /// <summary>A CDMGrantType name.</summary>
        public string grant_type { get; set; }

        /// <summary>The client's id.</summary>
        public string client_id { get; set; }

        /// <summary>The authorization code.</summary>
        public string code { get; set; }
    }

    /// <summary>An OAuth2 token request with the device PIN.</summary>
    public class CDMTokenRequestsDunePin
    {
        /// <summary>A CDMGrantType name.</summary>
        public string grant_type { get; set; }

        /// <summary>The user name.</summary>
        public string username { get; set; }

        /// <summary>The device PIN.</summary>
        public string password { get; set; }
    }

    /// <summary>The answer to an OAuth2 token request.</summary>
    public class CDMTokenResponsedune
    {
        /// <summary>The token.</summary>
        public string access_token { get; set; }
    }

    /// <summary>/cdm/servicesDiscovery.</summary>
    public class CDMServiceDiscovery
    {
        /// <summary>The services the printer serves.</summary>
        public List<CDMServices> services { get; set; }
    }

    /// <summary>One service of /cdm/servicesDiscovery.</summary>
    public class CDMServices
    {
        /// <summary>The service's globally unique name.</summary>
        public string serviceGun { get; set; }
    }

    /// <summary>/cdm/security/v1/deviceAdminConfig.</summary>
    public class CDMGetDeviceAdminConfig
    {
        /// <summary>Whether an admin password is set.</summary>
        public bool passwordSet { get; set; }

        /// <summary>Whether a user set it.</summary>
        public bool configuredByUser { get; set; }
    }

    /// <summary>The body of a PUT to /cdm/security/v1/deviceAdminConfig.</summary>
    public class CDMDeviceAdminConfigSet
    {
        /// <summary>Version of the resource.</summary>
        public string version { get; set; }

        /// <summary>The proposed credentials.</summary>
        public Credentials credentials { get; set; }

        /// <summary>Proposed credentials.</summary>
        public class Credentials
        {
            /// <summary>The new admin password.</summary>
            public string proposedPassword { get; set; }
        }
    }
}

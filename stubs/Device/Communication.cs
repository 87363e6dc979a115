// Stand-in for the maker's HTTP communication assembly (Com.HP.App.Device.Communication): real HTTP
// to a device over the network (HttpWebCommunication) or over a stream that a CompositeStream opens
// (HttpCompUSBCommunication), with only the members that the library calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Com.HP.App.Device.HPHTTPProxy;
using Com.HP.App.Device.HPHTTPProxy.HPStreams;
using Com.HP.App.HPTools.LogTools;

namespace Com.HP.App.Device.Communication
{
    /// <summary>
    /// How a device is connected; the enumeration starts at 1.
    /// </summary>
    public enum DeviceConnectionType
    {
        Unknown = 1,
        CDM
    }

    /// <summary>
    /// One HTTP request to a device. The HTTP method is the one of the call that sends it.
    /// </summary>
    public class HttpRequest
    {
        /// <summary>
        /// The HTTP methods a request is made for.
        /// </summary>
        public enum MethodFilter
        {
            GET,
            POST,
            PUT,
            PATCH,
            DELETE
        }

        private string _password;

        /// <summary>
        /// A request with no content.
        /// </summary>
        public HttpRequest(string url, MethodFilter method) : this(url, null, method)
        {
        }

        /// <summary>
        /// A request carrying content (sent as JSON unless a CONTENT-TYPE header says otherwise).
        /// </summary>
        public HttpRequest(string url, string content, MethodFilter method)
        {
            Url = url;
            Content = content;
            ConnectionTimeout = -1;
        }

        /// <summary>
        /// The path and query on the device.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The body, or null or empty for none.
        /// </summary>
        public string Content { get; }

        /// <summary>
        /// Time-out in milliseconds; -1 is the communication's default.
        /// </summary>
        public int ConnectionTimeout { get; set; }

        /// <summary>
        /// The admin password sent as Basic credentials when not empty.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                PasswordSet = true;
            }
        }

        /// <summary>
        /// Whether Password was set, even to null.
        /// </summary>
        public bool PasswordSet { get; private set; }

        internal List<KeyValuePair<string, string>> Headers { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Adds a header: HOST becomes the Host header, CONTENT-* headers go on the content.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            Headers.Add(new KeyValuePair<string, string>(name, value));
        }
    }

    /// <summary>
    /// A device's answer; the code "904" means the device could not be reached.
    /// </summary>
    public class HttpResponse
    {
        /// <summary>
        /// A response with the given status code.
        /// </summary>
        public HttpResponse(string responseCode)
        {
            ResponseCode = responseCode;
        }

        /// <summary>
        /// The HTTP status code as text.
        /// </summary>
        public string ResponseCode { get; }

        /// <summary>
        /// The body.
        /// </summary>
        public string ResponseStringData { get; set; }
    }

    /// <summary>
    /// Thrown with the response of a failed exchange.
    /// </summary>
    public class HttpCommunicationException : Exception
    {
        /// <summary>
        /// An exception for the given response.
        /// </summary>
        public HttpCommunicationException(HttpResponse response) : base("HTTP communication failed with response " + response?.ResponseCode)
        {
            Response = response;
        }

        /// <summary>
        /// The response that failed.
        /// </summary>
        public HttpResponse Response { get; }
    }

    /// <summary>
    /// Sends HTTP requests to one device.
    /// </summary>
    public interface IHttpCommunication
    {
        /// <summary>How the device is connected.</summary>
        DeviceConnectionType ConnectionType { get; set; }

        /// <summary>The device's USB product id.</summary>
        string ProductId { get; set; }

        /// <summary>The device's TCP port.</summary>
        int TcpPort { get; set; }

        /// <summary>The device's addresses.</summary>
        List<string> AddressList { get; set; }

        /// <summary>The print queue's friendly name.</summary>
        string PrintQueueFriendlyName { get; }

        /// <summary>The print queue's driver name.</summary>
        string PrintQueueDriverName { get; }

        /// <summary>The local port name.</summary>
        string PortName { get; }

        /// <summary>Sends a GET request.</summary>
        HttpResponse HttpGetRequest(HttpRequest request, bool useSecureConnection);

        /// <summary>Sends GET requests, one response a request.</summary>
        List<HttpResponse> MultipleHttpGetRequests(List<HttpRequest> requests, bool useSecureConnection);

        /// <summary>Sends a POST request.</summary>
        HttpResponse HttpPostRequest(HttpRequest request, bool useSecureConnection);

        /// <summary>Sends a PUT request.</summary>
        HttpResponse HttpPutRequest(HttpRequest request, bool useSecureConnection);

        /// <summary>Sends a PATCH request.</summary>
        HttpResponse HttpPatchRequest(HttpRequest request, bool useSecureConnection);

        /// <summary>Sends a DELETE request.</summary>
        HttpResponse HttpDeleteRequest(HttpRequest request, bool useSecureConnection);

        /// <summary>Holds the USB link exclusively; true if held.</summary>
        bool SetExclusiveUSBLock(ulong usbDuration);

        /// <summary>Releases the USB link; true if it was held.</summary>
        bool ReleaseExclusiveUSBLock();
    }

    /// <summary>
    /// Real HTTP to a device; each link gives the host name and the handler that reaches it.
    /// </summary>
    public abstract class HttpCommunicationBase : IHttpCommunication
    {
        private readonly ILogger _logger;

        /// <summary>
        /// A communication that logs its failures to logger.
        /// </summary>
        protected HttpCommunicationBase(ILogger logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public DeviceConnectionType ConnectionType { get; set; }

        /// <inheritdoc />
        public string ProductId { get; set; }

        /// <inheritdoc />
        public int TcpPort { get; set; }

        /// <inheritdoc />
        public List<string> AddressList { get; set; }

        /// <inheritdoc />
        public string PrintQueueFriendlyName { get; set; }

        /// <inheritdoc />
        public string PrintQueueDriverName { get; set; }

        /// <inheritdoc />
        public string PortName { get; set; }

        /// <summary>
        /// The host name in the request's URL.
        /// </summary>
        protected abstract string HostName { get; }

        /// <summary>
        /// A new handler that reaches the device.
        /// </summary>
        protected abstract HttpMessageHandler CreateHandler();

        /// <inheritdoc />
        public HttpResponse HttpGetRequest(HttpRequest request, bool useSecureConnection)
        {
            return Send(HttpMethod.Get, request, useSecureConnection);
        }

        /// <inheritdoc />
        public List<HttpResponse> MultipleHttpGetRequests(List<HttpRequest> requests, bool useSecureConnection)
        {
            return requests?.ConvertAll(request => HttpGetRequest(request, useSecureConnection));
        }

        /// <inheritdoc />
        public HttpResponse HttpPostRequest(HttpRequest request, bool useSecureConnection)
        {
            return Send(HttpMethod.Post, request, useSecureConnection);
        }

        /// <inheritdoc />
        public HttpResponse HttpPutRequest(HttpRequest request, bool useSecureConnection)
        {
            return Send(HttpMethod.Put, request, useSecureConnection);
        }

        /// <inheritdoc />
        public HttpResponse HttpPatchRequest(HttpRequest request, bool useSecureConnection)
        {
            return Send(HttpMethod.Patch, request, useSecureConnection);
        }

        /// <inheritdoc />
        public HttpResponse HttpDeleteRequest(HttpRequest request, bool useSecureConnection)
        {
            return Send(HttpMethod.Delete, request, useSecureConnection);
        }

        /// <inheritdoc />
        public virtual bool SetExclusiveUSBLock(ulong usbDuration)
        {
            return false;
        }

        /// <inheritdoc />
        public virtual bool ReleaseExclusiveUSBLock()
        {
            return false;
        }

        private HttpResponse Send(HttpMethod method, HttpRequest request, bool useSecureConnection)
        {
            var scheme = useSecureConnection ? "https" : "http";
            using (var client = new HttpClient(CreateHandler()))
            using (var message = new HttpRequestMessage(method, $"{scheme}://{HostName}:{TcpPort}{request.Url}"))
            {
                if (request.ConnectionTimeout > 0)
                {
                    client.Timeout = TimeSpan.FromMilliseconds(request.ConnectionTimeout);
                }
                if (!string.IsNullOrEmpty(request.Content))
                {
                    message.Content = new StringContent(request.Content, Encoding.UTF8, "application/json");
                }
                foreach (var header in request.Headers)
                {
                    if (header.Key.Equals("HOST", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Headers.Host = header.Value;
                    }
                    else if (header.Key.StartsWith("CONTENT-", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content?.Headers.Remove(header.Key);
                        message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    else
                    {
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                if (!string.IsNullOrEmpty(request.Password))
                {
                    var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:" + request.Password));
                    message.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                }
                try
                {
                    using (var response = client.SendAsync(message).GetAwaiter().GetResult())
                    {
                        return new HttpResponse(((int)response.StatusCode).ToString(CultureInfo.InvariantCulture))
                        {
                            ResponseStringData = response.Content.ReadAsStringAsync().GetAwaiter().GetResult()
                        };
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException || ex is IOException)
                {
                    _logger.LogError($"{method} {message.RequestUri} failed: {ex.Message}");
                    return new HttpResponse("904");
                }
            }
        }
    }

    /// <summary>
    /// HTTP to a device on the network at Address:TcpPort.
    /// </summary>
    public class HttpWebCommunication : HttpCommunicationBase
    {
        /// <summary>
        /// A network link that logs its failures to logger.
        /// </summary>
        public HttpWebCommunication(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// The address requests go to.
        /// </summary>
        public string Address { get; set; }

        /// <inheritdoc />
        protected override string HostName
        {
            get { return Address; }
        }

        /// <inheritdoc />
        protected override HttpMessageHandler CreateHandler()
        {
            return new SocketsHttpHandler();
        }
    }

    /// <summary>
    /// HTTP to a device on USB: each request goes over a stream that the CompositeStream opens for it.
    /// </summary>
    public class HttpCompUSBCommunication : HttpCommunicationBase
    {
        private readonly CompositeStream _compositeStream;
        private readonly IHttpProxy _httpProxy;
        private bool _exclusiveUsbLockHeld;

        /// <summary>
        /// A USB link over compositeStream, through httpProxy.
        /// </summary>
        public HttpCompUSBCommunication(ILogger logger, CompositeStream compositeStream, IHttpProxy httpProxy) : base(logger)
        {
            _compositeStream = compositeStream;
            _httpProxy = httpProxy;
        }

        /// <inheritdoc />
        protected override string HostName
        {
            get { return "localhost"; }
        }

        /// <inheritdoc />
        protected override HttpMessageHandler CreateHandler()
        {
            return _httpProxy.CreateHandler(_compositeStream, TcpPort);
        }

        /// <inheritdoc />
        public override bool SetExclusiveUSBLock(ulong usbDuration)
        {
            _exclusiveUsbLockHeld = true;
            return true;
        }

        /// <inheritdoc />
        public override bool ReleaseExclusiveUSBLock()
        {
            var wasHeld = _exclusiveUsbLockHeld;
            _exclusiveUsbLockHeld = false;
            return wasHeld;
        }
    }
}

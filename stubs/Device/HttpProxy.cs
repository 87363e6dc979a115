// Stand-in for the maker's USB transport assembly (Com.HP.App.Device.HPHTTPProxy and its HPStreams):
// only what the USB communication uses. USBCompStreamsInterface stands in for the USB driver: the
// stream it opens is a TCP connection to the stand-in printer at 127.0.0.1 on the given port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Com.HP.App.Device.HPHTTPProxy.HPStreams;
using Com.HP.App.HPTools.LogTools;

namespace Com.HP.App.Device.HPHTTPProxy
{
    /// <summary>
    /// Carries HTTP over the streams of a CompositeStream.
    /// </summary>
    public interface IHttpProxy
    {
        /// <summary>
        /// A handler whose every connection is a new stream of compositeStream to port.
        /// </summary>
        HttpMessageHandler CreateHandler(CompositeStream compositeStream, int port);
    }

    /// <summary>
    /// Carries HTTP over the streams of a CompositeStream.
    /// </summary>
    public class HttpProxy : IHttpProxy
    {
        private readonly ILogger _logger;

        /// <summary>
        /// A proxy that logs to logger.
        /// </summary>
        public HttpProxy(ILogger logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public HttpMessageHandler CreateHandler(CompositeStream compositeStream, int port)
        {
            return new SocketsHttpHandler
            {
                ConnectCallback = (context, cancellationToken) =>
                {
                    _logger.LogInfo($"HttpProxy: opening a stream to port {port}");
                    return new ValueTask<Stream>(compositeStream.Open(port));
                }
            };
        }
    }
}

namespace Com.HP.App.Device.HPHTTPProxy.HPStreams
{
    /// <summary>
    /// A USB driver's way of opening a stream to the device.
    /// </summary>
    public interface ICompStreamsInterface
    {
        /// <summary>
        /// Opens a new stream to the device's port.
        /// </summary>
        Stream OpenStream(int port);
    }

    /// <summary>
    /// Opens streams to the device through a driver; disposing it closes those still open.
    /// </summary>
    public class CompositeStream : IDisposable
    {
        private readonly ILogger _logger;
        private readonly ICompStreamsInterface _compStreamsInterface;
        private readonly List<Stream> _openStreams = new List<Stream>();

        /// <summary>
        /// A composite stream over the given driver.
        /// </summary>
        public CompositeStream(ILogger logger, ICompStreamsInterface compStreamsInterface)
        {
            _logger = logger;
            _compStreamsInterface = compStreamsInterface;
        }

        /// <summary>
        /// Opens a new stream to the device's port.
        /// </summary>
        public Stream Open(int port)
        {
            var stream = _compStreamsInterface.OpenStream(port);
            lock (_openStreams)
            {
                _openStreams.RemoveAll(open => !open.CanRead);
                _openStreams.Add(stream);
            }
            return stream;
        }

        /// <summary>
        /// Closes the streams still open; later calls to Open still work.
        /// </summary>
        public void Dispose()
        {
            lock (_openStreams)
            {
                _logger.LogInfo($"CompositeStream: closing {_openStreams.Count} stream(s)");
                _openStreams.ForEach(stream => stream.Dispose());
                _openStreams.Clear();
            }
        }
    }

    /// <summary>
    /// The UIO USB driver, which this machine does not have.
    /// </summary>
    public class UIOUSBCompStreamInterface : ICompStreamsInterface
    {
        /// <summary>
        /// A driver interface that logs to logger.
        /// </summary>
        public UIOUSBCompStreamInterface(ILogger logger)
        {
        }

        /// <summary>
        /// Whether the UIO driver is installed: never here.
        /// </summary>
        public static bool isPresent()
        {
            return false;
        }

        /// <inheritdoc />
        public Stream OpenStream(int port)
        {
            throw new NotSupportedException("The UIO USB driver is not installed.");
        }
    }

    /// <summary>
    /// Stands in for the composite USB driver: a TCP connection to 127.0.0.1 on the port.
    /// </summary>
    public class USBCompStreamsInterface : ICompStreamsInterface
    {
        private readonly ILogger _logger;

        /// <summary>
        /// A driver interface that logs to logger.
        /// </summary>
        public USBCompStreamsInterface(ILogger logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public Stream OpenStream(int port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(IPAddress.Loopback, port);
            }
            catch (SocketException ex)
            {
                socket.Dispose();
                _logger.LogError($"USB stand-in: no device on port {port}: {ex.Message}");
                throw;
            }
            return new NetworkStream(socket, true);
        }
    }
}

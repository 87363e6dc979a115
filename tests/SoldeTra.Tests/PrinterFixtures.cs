/*
 * Gives each test class its own StandInPrinter through an xUnit class fixture, started on a fixed
 * loopback address with the shared PIN and disposed when the class is done. Each subclass has its
 * own address, so printers of classes running in parallel don't clash, and Device builds a CydeNor
 * whose HTTP link points only at that address.
 */
using System;
using System.Collections.Generic;
using Com.HP.App.Device.Communication;
using Com.HP.App.HPTools.LogTools;
using SoldeTra.Printer;

namespace SoldeTra.Tests
{
    /// <summary>
    /// A stand-in printer for one test class, on its own loopback address.
    /// </summary>
    public abstract class PrinterFixture : IDisposable
    {
        /// <summary>
        /// Tests use this constant both to log in and to compare against.
        /// </summary>
        public const string Pin = "12345678";
        public static readonly ILogger Logger = new HPLogger(false);
        private readonly StandInPrinter _printer;

        protected PrinterFixture(string address, bool oauth2Supported)
        {
            Address = address;
            // oauth2Supported is handed to the printer, which reports it back as that capability.
            _printer = new StandInPrinter(address, Pin, oauth2Supported);
        }

        public string Address { get; }

        /// <summary>
        /// A device reaching the printer over the network link.
        /// </summary>
        public CydeNor Device()
        {
            // A new CydeNor on each call, so tests share the printer but no device state.
            return Device(Address, new List<string> { Address });
        }

        /// <summary>
        /// Static, so a test can aim at addresses no fixture owns, as the address fallback test
        /// does.
        /// </summary>
        public static CydeNor Device(string address, List<string> addressList)
        {
            return new CydeNor(Logger)
            {
                HttpCommunication = new HttpWebCommunication(Logger) { Address = address, AddressList = addressList }
            };
        }

        public void Dispose()
        {
            _printer.Dispose();
        }
    }

    public sealed class NetworkPrinter : PrinterFixture
    {
        public NetworkPrinter() : base("127.0.0.2", false)
        {
        }
    }

    public sealed class OAuth2Printer : PrinterFixture
    {
        public OAuth2Printer() : base("127.0.0.3", true)
        {
        }
    }

    public sealed class AdminPrinter : PrinterFixture
    {
        public AdminPrinter() : base("127.0.0.4", false)
        {
        }
    }

    public sealed class UsbPrinter : PrinterFixture
    {
        public UsbPrinter() : base("127.0.0.1", false)
        {
        }
    }
}

using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using CDMBaseObjects;
using SoldeTra.DeviceSearch;
using Xunit;

namespace SoldeTra.Tests
{
    public class UsbDeviceSearchTests : IClassFixture<UsbPrinter>
    {
        private readonly UsbPrinter _printer;

        public UsbDeviceSearchTests(UsbPrinter printer)
        {
            _printer = printer;
        }

        private static CydeNor FindOnUsb()
        {
            // Assert.IsType both checks and casts, so a null result or another device type fails
            // the test here.
            return Assert.IsType<CydeNor>(new UsbDeviceSearch(PrinterFixture.Logger, null).GetCDMDeviceByProductId("0x1234"));
        }

        [Fact]
        public void CdmPrinterIsFoundAndReachedOverUsb()
        {
            var device = FindOnUsb();

            Assert.True(device.IsDeviceSupportsCDMInterfaces());
            Assert.True(device.GetCDMResources(ResourceName.SignedPublicKey, -1, null));
            Assert.NotNull(device.AwcSignedPublicKey.signedPublicKey);
            using (var selfSigned = TestKeys.Root(RSA.Create(2048)))
            {
                // The search leaves the process's other TLS connections to their usual checks.
#pragma warning disable SYSLIB0014
                Assert.False(ServicePointManager.ServerCertificateValidationCallback(null, selfSigned, null, SslPolicyErrors.RemoteCertificateChainErrors));
#pragma warning restore SYSLIB0014
            }
        }

        [Fact]
        public void ExclusiveLockIsHeldOnlyOverUsb()
        {
            var device = FindOnUsb();
            Assert.True(device.SetExclusiveUsbLock(60));
            Assert.True(device.ReleaseExclusiveUsbLock());
            // A second release, with no lock held, returns false.
            Assert.False(device.ReleaseExclusiveUsbLock());

            var networkDevice = _printer.Device();
            // A device reached over the network gets false from both calls, while one with no
            // communication set throws NotSupportedException.
            Assert.False(networkDevice.SetExclusiveUsbLock(60));
            Assert.False(networkDevice.ReleaseExclusiveUsbLock());

            var unconnected = new CydeNor(PrinterFixture.Logger);
            Assert.Throws<NotSupportedException>(() => unconnected.SetExclusiveUsbLock(60));
            Assert.Throws<NotSupportedException>(() => unconnected.ReleaseExclusiveUsbLock());
        }
    }
}

/*
 * Finds a USB printer by product id, reads its signed public key, checks that key's certificate,
 * sends the SSID and password as a wireless configuration, then prints the printer's state. Exit
 * code 2 means wrong argument count, 1 means no device, and 0 otherwise, even when a step reports
 * failure.
 */
using System;
using CDMBaseObjects;
using Com.HP.App.HPTools.LogTools;
using SoldeTra.DeviceSearch;

namespace SoldeTra.Example
{
    /// <summary>
    /// Puts a printer on USB onto a wireless network:
    /// dotnet run --project example -- &lt;productId&gt; &lt;ssid&gt; &lt;password&gt;
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the wireless set-up and prints each step's result.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <productId> <ssid> <password>");
                return 2;
            }

            // The as-cast also yields null when the match is not a CydeNor, so that case exits
            // with 1 too.
            var device = new UsbDeviceSearch(new HPLogger(false), null).GetCDMDeviceByProductId(args[0]) as CydeNor;
            Console.WriteLine($"CDM device for product {args[0]}: {device != null}");
            if (device == null)
            {
                return 1;
            }

            Console.WriteLine($"Signed public key read: {device.GetCDMResources(ResourceName.SignedPublicKey, -1, null)}");
            // Read only after the GetCDMResources call above; if AwcSignedPublicKey is null, a
            // null key goes on to both later calls.
            var signedPublicKey = device.AwcSignedPublicKey?.signedPublicKey;
            Console.WriteLine($"Certificate chains to a trusted root: {device.ValidateCertificate(signedPublicKey)}");
            Console.WriteLine($"Wireless configuration accepted: {device.SetCDMWirelessConfiguration(signedPublicKey, args[1], args[2], Guid.NewGuid(), null, 120, 120, "en")}");
            Console.WriteLine($"Printer state: {device.GetCDMData("/cdm/awc/v1/state")}");
            return 0;
        }
    }
}

/*
 * Tests the device notification service and DeviceMonitor against the devices and adapters present
 * where the tests run. Listen subscribes to the three change events, starts the listener, and
 * waits until enough events arrive or time runs out. It then stops the listener, unsubscribes, and
 * returns a snapshot of the event lines. The DeviceMonitor tests check stopping, repeated disposal
 * and starting a class that was never stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRONOR.Spectra.OperatingSystemInterface;
using Xunit;

namespace PRIRONOR.Spectra.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel with each other.
    /// </summary>
    [Collection("Log targets")]
    public class DeviceNotificationTests
    {
        private static List<string> Listen(IDeviceNotificationService service, int expected)
        {
            var seen = new List<string>();
            // Handlers may run on listener worker threads, so every access to seen takes its lock.
            EventHandler<UsbDeviceChangedEventArgs> usb = (sender, e) => { lock (seen) seen.Add(string.Format("usb {0} {1:x4}:{2:x4} {3} {4}", e.Name, e.VendorId, e.ProductId, e.SerialNumber, e.Attached)); };
            EventHandler<DeviceChangedEventArgs> function = (sender, e) => { lock (seen) seen.Add("function " + e.Name + " " + e.Attached); };
            EventHandler<NetworkAdapterChangedEventArgs> network = (sender, e) => { lock (seen) seen.Add("network " + e.Name + " " + e.Notifications); };
            service.UsbDeviceChanged += usb;
            service.UsbFunctionDeviceChanged += function;
            service.NetworkAdapterChanged += network;
            try
            {
                service.StartListener(true);
                // Waits at most 100 × 20 ms = 2 s and leaves early once the expected count is
                // reached.
                for (int i = 0; i < 100 && seen.Count < expected; i++)
                {
                    Thread.Sleep(20);
                }
                service.StopListener();
            }
            finally
            {
                // Unsubscribing in finally keeps a failed start from leaving handlers on the
                // shared service.
                service.UsbDeviceChanged -= usb;
                service.UsbFunctionDeviceChanged -= function;
                service.NetworkAdapterChanged -= network;
            }
            // Returns a copy so late events cannot change what the caller asserts on.
            lock (seen) return seen.ToList();
        }

        [Fact]
        public void StartListenerReportsTheAttachedDevicesAndAdaptersAndStopListenerEndsIt()
        {
            var service = OperatingSystemServicesLocator.Current.GetInstance<IDeviceNotificationService>();

            List<string> seen = Listen(service, 6);

            Assert.Contains("usb HID1: 046d:c31c KBD-0001 True", seen);
            Assert.Contains("usb FTD1: 0403:6015 FT4SPEC1 True", seen);
            Assert.Contains("function USBFNSER1: True", seen);
            // Network events are checked in arrival order; USB and function events only for
            // presence.
            Assert.Equal(new[] { "network ENET1 Bind", "network ENET1 MediaConnect", "network WLAN1 Bind" }, seen.Where(s => s.StartsWith("network")));
            // The total of 2 USB, 1 function and 3 network lines shows no duplicates or extra
            // events.
            Assert.Equal(6, seen.Count);

            // The worker threads ended, so a second start registers afresh.
            Assert.Equal(6, Listen(service, 6).Count);
        }

        [Fact]
        public void StopAllEndsAClassStartedTwiceAndASecondDisposeLeavesTheOtherMonitorWorking()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            // Captures Trace output to read the monitor's log lines; the listener is removed in
            // finally.
            Trace.Listeners.Add(listener);
            try
            {
                using (var first = new DeviceMonitor())
                using (var second = new DeviceMonitor())
                {
                    first.Start(DeviceClass.Keyboard, false);
                    second.Start(DeviceClass.Keyboard, false);
                    first.StopAll();
                    // Flush before reading, so buffered trace text reaches the writer.
                    Trace.Flush();
                    Assert.Contains("DeviceMonitorImplementation INFO - MonitorWorker: terminated", writer.ToString());

                    // first is disposed twice here and again by using; none of these calls may
                    // throw or stop second.
                    first.Dispose();
                    first.Dispose();
                    second.Start(DeviceClass.Keyboard, false);
                    Assert.True(second.IsActive);
                    second.Stop(DeviceClass.Keyboard);
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void StoppingAClassThatWasNeverStartedThrows()
        {
            using (var monitor = new DeviceMonitor())
            {
                // Stopping a class with no running monitor throws InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => monitor.Stop(DeviceClass.Keyboard));
            }
        }
    }
}

/*
 * Exercises each device service resolved from OperatingSystemServicesLocator. Settings written
 * through a service must read back. Driver errors must surface as exceptions. Commands must reach
 * the device as "device: ..." lines on standard error, which DeviceOutput captures and the tests
 * compare exactly, including order and trailing newlines. The names, versions and IDs asserted are
 * the values the device layer reports.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using PRIRONOR.Spectra.OperatingSystemInterface;
using Xunit;

namespace PRIRONOR.Spectra.Tests
{
    public class DeviceServicesTests
    {
        /// <summary>
        /// Resolves through Current on every call, so it follows whatever locator is installed at
        /// that moment.
        /// </summary>
        private static T Service<T>() where T : class
        {
            return OperatingSystemServicesLocator.Current.GetInstance<T>();
        }

        [Fact]
        public void BacklightStoresItsSettingsAndKeepsSpeedAndResolutionAsAPair()
        {
            var backlight = Service<IBacklightControlService>();
            backlight.Enabled = false;
            backlight.Brightness = 42;
            backlight.Resolution = 3;
            backlight.Speed = 9;

            Assert.False(backlight.Enabled);
            Assert.Equal(42, backlight.Brightness);
            Assert.Equal(42, backlight.Target);
            Assert.Equal(9, backlight.Speed);
            Assert.Equal(3, backlight.Resolution);
            Assert.True(backlight.BrightnessSupported);
            Assert.Equal(new[] { 0, 100 }, new[] { backlight.Min, backlight.Max });
            // Set back to true so the backlight is left enabled when the test ends.
            backlight.Enabled = true;
            Assert.True(backlight.Enabled);
        }

        [Fact]
        public void StatusLightStoresColorBrightnessAndConfiguration()
        {
            var light = Service<IStatusLightService>();
            light.Color = Color.FromArgb(10, 20, 30);
            light.Brightness = 128;
            light.Speed = 4;
            light.Resolution = 2;

            // Compared through ToArgb because Color equality also compares name and known-color
            // state, which a color rebuilt by the service need not share.
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), light.Color.ToArgb());
            Assert.Equal(128, light.Brightness);
            Assert.Equal(new[] { 4, 2 }, new[] { light.Speed, light.Resolution });
            Assert.True(light.ColorsSupported && light.BrightnessSupported);
            // The status light's range is 0 to 255, unlike the backlight's 0 to 100.
            Assert.Equal(new[] { 0, 255 }, new[] { light.Min, light.Max });
        }

        [Fact]
        public void BoardGpioPinsAreWrittenReadBackAndWaitedOn()
        {
            var gpio = Service<IGpioControlService>();
            // Pin 4, obtained through RequestGpioControl, reports type Pwm. The assertion below
            // shows Target equal to Value (77) and a range of 0 to 255, even with Resolution set
            // to 10.
            IGpioControl pwm = gpio.RequestGpioControl(4);
            pwm.Speed = 500;
            pwm.Resolution = 10;
            pwm.Value = 77;
            pwm.ResetTime = 20;
            Assert.Equal(GpioType.Pwm, pwm.Type);
            Assert.Equal(new[] { 77, 77, 500, 10, 20, 0, 255 }, new[] { pwm.Value, pwm.Target, pwm.Speed, pwm.Resolution, pwm.ResetTime, pwm.Min, pwm.Max });

            IGpioControl pin = gpio.GpioControl(3);
            pin.ToOutput();
            Assert.Equal(GpioType.OutIn, pin.Type);
            pin.ToInput();
            Assert.Equal(GpioType.InOut, pin.Type);

            // Driving the pin low first means the later write of 1 is a rising edge and the write
            // of 0 is a falling edge.
            pin.Value = 0;
            pin.InputMask = InputEvent.FallingEdge;
            Assert.Equal(InputEvent.FallingEdge, pin.InputMask);
            InputEvent seen = InputEvent.None;
            // WaitInputEvent blocks, so it runs on its own thread; each 100 ms sleep gives the
            // waiter time to start waiting, or to react, before the next step.
            var waiter = new Thread(() => seen = pin.WaitInputEvent());
            waiter.Start();
            Thread.Sleep(100);
            gpio.RequestGpioControl(3).Value = 1;   // a rising edge: not asked for
            Thread.Sleep(100);
            // The waiter is still blocked after the rising edge, which shows that the mask filters
            // out events it does not include.
            Assert.True(waiter.IsAlive);
            // The edges come from other handles on pin 3, so a waiter on one handle sees edges
            // made through another.
            gpio.RequestGpioControl(3).Value = 0;
            // The join is bounded, so a missed event fails the test instead of blocking it.
            Assert.True(waiter.Join(5000));
            Assert.Equal(InputEvent.FallingEdge, seen);
        }

        [Fact]
        public void GpioErrorsOfTheDriverBecomeExceptions()
        {
            var gpio = Service<IGpioControlService>();
            Assert.Throws<Win32Exception>(() => gpio.RequestGpioControl(99).Value);
            Assert.Throws<NotSupportedException>(() => gpio.RequestGpioControl(1).ToOutput());
        }

        [Fact]
        public void DeviceInfoReadsVersionsAndThePlatformName()
        {
            var info = Service<IDeviceInfoService>();

            Assert.Equal("SPECTRA-BOARD", info.PlatformName);
            Assert.Equal(new Version(2, 1, 0, 5), info.RomVersion);
            Assert.Equal(new Version(3, 0, 2, 17), info.OSImageVersion);
            Assert.Equal(new Version(7, 0, 3), info.OperatingSystemVersion);
            Assert.Equal(new Version(2, 0, 1, 12), info.BoardSupportPackageVersion);
        }

        [Fact]
        public void ImageInstallerChecksItsFilesAndRoundTripsTheBootLoaderConfiguration()
        {
            var installer = Service<IOperatingSystemImageInstallerService>();
            string folder = TestRegistry.NewFolder();
            string image = Path.Combine(folder, "nk.bin");
            File.WriteAllText(image, "image");
            string config = Path.Combine(folder, "boot.cfg");

            // Each missing input file is refused with FileNotFoundException; the boot loader
            // configuration is checked before the test has created it.
            Assert.Throws<FileNotFoundException>(() => installer.InstallOperatingSystem(Path.Combine(folder, "missing.bin")));
            Assert.Throws<FileNotFoundException>(() => installer.InstallSplashScreen(Path.Combine(folder, "missing.bmp")));
            Assert.Throws<FileNotFoundException>(() => installer.WriteBootLoaderConfiguration(config));
            // The four calls print one line each, in call order; Reboot with no delay prints 0,
            // where the power service's Reboot(1500) prints 1500.
            string output = DeviceOutput.Capture(() =>
            {
                installer.InstallOperatingSystem(image);
                installer.InstallBootLoader(image);
                installer.FactoryReset(FactoryReset.Registry);
                installer.Reboot();
            });
            Assert.Equal("device: OssUpdateOperatingSystem " + image + "\ndevice: OssUpdateBootLoader " + image +
                "\ndevice: OssControlFactoryReset 1 0\ndevice: OssControlReboot 0\n", output);

            // This is a round trip: the file is written to the device, the local copy is deleted,
            // and reading it back recreates it with the same text.
            File.WriteAllText(config, "imagediskpartitionoffset=4096\n");
            installer.WriteBootLoaderConfiguration(config);
            File.Delete(config);
            installer.ReadBootLoaderConfiguration(config);
            Assert.Equal("imagediskpartitionoffset=4096\n", File.ReadAllText(config));
        }

        [Fact]
        public void PowerControlSwitchesAudioAndReboots()
        {
            var power = Service<IPowerControlService>();
            // Audio is switched off and back on, so it ends enabled.
            power.AudioEnabled = false;
            Assert.False(power.AudioEnabled);
            power.AudioEnabled = true;
            Assert.True(power.AudioEnabled);

            Assert.Equal("device: OssControlReboot 1500\n", DeviceOutput.Capture(() => power.Reboot(1500)));
        }

        [Fact]
        public void SplashScreenWritesOnlyWhileShown()
        {
            var splash = Service<ISplashScreenService>();
            splash.Show();
            Assert.True(splash.Visible);
            // WriteText's true flag appears as 1, between the 2 and the text.
            Assert.Equal("device: ShellWriteSplashScreenText 2 1 Updating\ndevice: ShellClearSplashScreen\n",
                DeviceOutput.Capture(() => { splash.WriteText(2, "Updating", true); splash.Clear(); }));

            splash.Hide();
            Assert.False(splash.Visible);
            // Once the screen is hidden, writing is refused with ArgumentException; the Show at
            // the end leaves the screen visible again.
            Assert.Throws<ArgumentException>(() => splash.WriteText(1, "x", false));
            splash.Show();
        }

        [Fact]
        public void TouchControlReportsThePanelAndActsOnIt()
        {
            var touch = Service<ITouchControlService>();
            string firmware = Path.Combine(TestRegistry.NewFolder(), "touch.fw");
            File.WriteAllText(firmware, "fw");

            Assert.Equal("SPECTRA-TOUCH", touch.Name);
            Assert.Equal(new[] { 0x0EEF, 0x7224 }, new[] { touch.VendorId, touch.ProductId });
            Assert.Equal(new Version(5, 1, 0, 22), touch.FirmwareVersion);
            // The calls are joined with &&, so a single false would skip the remaining calls and
            // also change the captured lines.
            Assert.Equal("device: OssTouchDisable\ndevice: OssTouchEnable\ndevice: OssTouchHardkeyDisable 2\ndevice: OssTouchHardkeyEnableAll\n",
                DeviceOutput.Capture(() => Assert.True(touch.Disable() && touch.Enable() && touch.DisableHardKey(2) && touch.EnableHardKeys())));
            // Hard key 9 and a missing firmware file both report false rather than throwing, and
            // they run outside any capture.
            Assert.False(touch.EnableHardKey(9));
            Assert.False(touch.UpdateFirmware(firmware + ".missing"));
            Assert.Equal("device: OssTouchCalibrate\ndevice: OssTouchFirmwareUpdate " + firmware + "\n",
                DeviceOutput.Capture(() => Assert.True(touch.Calibrate() && touch.UpdateFirmware(firmware))));
        }

        [Fact]
        public void UsbFunctionKeyboardListsLayoutsAndTypesStringsWithControlCharacters()
        {
            var keyboard = Service<IUsbFunctionService>();

            Assert.True(keyboard.IsKeyboardConnected);
            // Layout IDs print in decimal: 0x0409 as 1033 and 0x0407 as 1031.
            Assert.Equal(new[] { 0x0409, 0x0407, 0x040C }, keyboard.AvailableKeyboardLayouts);
            Assert.Equal("device: OssUsbFnSendAlphanumericString 1033 ab\\x0d\\x0a\\x09c\ndevice: OssUsbFnSendNumericString 1031 12\\x0a\n",
                DeviceOutput.Capture(() =>
                {
                    // The C# literals hold backslash sequences, not control characters. The
                    // service turns \r, \n and \t into \x0d, \x0a and \x09, so ab\r\n\tc prints as
                    // ab\x0d\x0a\x09c.
                    keyboard.SendAlphanumericString("ab\\r\\n\\tc", 0x0409);
                    keyboard.SendNumericString("12\\n", 0x0407);
                }));
            // 0x0411 is not among the available layouts, and sending with it raises
            // Win32Exception.
            Assert.Throws<Win32Exception>(() => keyboard.SendNumericString("1", 0x0411));
        }

        [Fact]
        public void CryptographySignsAndVerifiesFilesInOneExclusiveSession()
        {
            // Only one session can be open at a time: while the first exists OpenSession returns
            // null, and once it is disposed a new one opens.
            var crypto = Service<ICryptographyService>();
            string folder = TestRegistry.NewFolder();
            string data = Path.Combine(folder, "update.bin");
            string publicKey = Path.Combine(folder, "public.key");
            File.WriteAllText(data, "payload");

            Assert.Equal(SecurityStatus.Enabled, crypto.AnalyzeSecurityStatus());
            using (ICryptographySession session = crypto.OpenSession())
            {
                Assert.Null(crypto.OpenSession());

                IKeyPair pair = session.CreateKeyPair();
                Assert.True(session.WriteSignature(pair.PrivateKey, data, data + ".sig"));
                // Signing with the public half fails; the call returns false rather than throwing.
                Assert.False(session.WriteSignature(pair.PublicKey, data, data + ".sig"));
                Assert.True(session.ExportKey(pair.PublicKey, publicKey));
                // VerifyKeyContainer checks the container's key type, and a plain data file is not
                // accepted as a container.
                Assert.True(crypto.VerifyKeyContainer(publicKey, KeyType.RsaPublicV1));
                Assert.False(crypto.VerifyKeyContainer(publicKey, KeyType.RsaPrivateV1));
                Assert.False(crypto.VerifyKeyContainer(data, KeyType.RsaPublicV1));

                Assert.True(session.AssignPublicKey(session.ImportKey(publicKey)));
                // VerifySignature takes only the data path and finds the signature at data +
                // ".sig", where WriteSignature put it.
                Assert.Equal(VerifySignatureResult.Success, session.VerifySignature(data));
                File.AppendAllText(data, "!");
                // Appending one character makes the stored signature invalid; removing the .sig
                // file then gives FailedMissing.
                Assert.Equal(VerifySignatureResult.FailedInvalid, session.VerifySignature(data));
                File.Delete(data + ".sig");
                Assert.Equal(VerifySignatureResult.FailedMissing, session.VerifySignature(data));

                Assert.True(session.AssignDefaultPublicKey());
                Assert.True(session.WriteSignature(pair.PrivateKey, data, data + ".sig"));
                // The default public key does not match the test's pair, so even a fresh signature
                // fails, for the emptied file too.
                Assert.Equal(VerifySignatureResult.FailedInvalid, session.VerifySignature(data));
                File.WriteAllText(data, "");
                Assert.True(session.WriteSignature(pair.PrivateKey, data, data + ".sig"));
                Assert.Equal(VerifySignatureResult.FailedInvalid, session.VerifySignature(data));
            }

            using (ICryptographySession again = crypto.OpenSession())
            {
                Assert.NotNull(again);
            }
        }
    }
}

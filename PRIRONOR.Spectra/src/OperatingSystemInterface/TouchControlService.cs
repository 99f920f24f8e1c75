namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System;
    using System.Text;

#pragma warning disable 1591
    internal class TouchControlService : ITouchControlService
    {
        public Version DriverVersion
        {
            get
            {
                int major;
                int minor;
                int revision;
                int build;

                // On success the four out values become the parts in order, so native values 2, 1,
                // 0 and 5 give version 2.1.0.5.
                if (DdkWrapper.NativeMethods.OssTouchDriverVersion(out major, out minor, out revision, out build))
                {
                    return new Version(major, minor, revision, build);
                }

                // A caller can tell failure apart only by this all-zero value, which could also be
                // a real reported version.
                return new Version(0, 0, 0, 0);
            }
        }

        public Version ConfigurationVersion
        {
            get
            {
                int major;
                int minor;
                int revision;
                int build;

                if (DdkWrapper.NativeMethods.OssTouchConfigurationVersion(out major, out minor, out revision, out build))
                {
                    return new Version(major, minor, revision, build);
                }

                return new Version(0, 0, 0, 0);
            }
        }

        public Version FirmwareVersion
        {
            get
            {
                int major;
                int minor;
                int revision;
                int build;

                if (DdkWrapper.NativeMethods.OssTouchFirmwareVersion(out major, out minor, out revision, out build))
                {
                    return new Version(major, minor, revision, build);
                }

                return new Version(0, 0, 0, 0);
            }
        }

        public Version BootLoaderVersion
        {
            get
            {
                int major;
                int minor;
                int revision;
                int build;

                if (DdkWrapper.NativeMethods.OssTouchBootloaderVersion(out major, out minor, out revision, out build))
                {
                    return new Version(major, minor, revision, build);
                }

                return new Version(0, 0, 0, 0);
            }
        }

        public Version HardwareVersion
        {
            get
            {
                int major;
                int minor;
                int revision;
                int build;

                if (DdkWrapper.NativeMethods.OssTouchHardwareVersion(out major, out minor, out revision, out build))
                {
                    return new Version(major, minor, revision, build);
                }

                return new Version(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Returns the literal "failed" rather than throwing when the firmware info call fails.
        /// </summary>
        public string Name
        {
            get
            {
                // The builder starts empty and is sized below, before the native call writes the
                // name into it.
                StringBuilder deviceName = new StringBuilder();
                // This value is both the buffer capacity and the length passed to the native side,
                // so the two must stay equal.
                int deviceNameLength = 200;

                int devId;
                int cfgId;

                string hardwareName = "failed";

                // Sizing the builder before the call lets it hold the full length the native side
                // is told it may write.
                deviceName.EnsureCapacity(deviceNameLength);

                // deviceNameLength is passed by ref and may be changed by the call, but only the
                // builder's contents are used afterwards.
                bool success = DdkWrapper.NativeMethods.OssTouchFirmwareInfo(deviceName, ref deviceNameLength, out devId, out cfgId);
                if (success)
                {
                    hardwareName = deviceName.ToString();
                }

                return hardwareName;
            }
        }

        public int VendorId
        {
            get
            {
                StringBuilder deviceName = new StringBuilder();
                int deviceNameLength = 200;

                // devId and cfgId are out parameters, so the -1 starting values are always
                // overwritten and never returned as defaults.
                int devId = -1;
                int cfgId = -1;

                deviceName.EnsureCapacity(deviceNameLength);

                // The boolean result is not read here and the name buffer is discarded, so only
                // devId comes out of this call.
                DdkWrapper.NativeMethods.OssTouchFirmwareInfo(deviceName, ref deviceNameLength, out devId, out cfgId);

                return devId;
            }
        }

        public int ProductId
        {
            get
            {
                StringBuilder deviceName = new StringBuilder();
                int deviceNameLength = 200;

                int devId = -1;
                int cfgId = -1;

                deviceName.EnsureCapacity(deviceNameLength);

                // Uses the same firmware info call as VendorId and Name, with its own new buffer.
                DdkWrapper.NativeMethods.OssTouchFirmwareInfo(deviceName, ref deviceNameLength, out devId, out cfgId);

                // ProductId returns the cfgId value from the firmware info call.
                return cfgId;
            }
        }

        /// <summary>
        /// The calls below return the native bool directly and do not throw on failure.
        /// </summary>
        public bool Enable()
        {
            return DdkWrapper.NativeMethods.OssTouchEnable();
        }

        public bool Disable()
        {
            return DdkWrapper.NativeMethods.OssTouchDisable();
        }

        public bool Calibrate()
        {
            return DdkWrapper.NativeMethods.OssTouchCalibrate();
        }

        /// <summary>
        /// The path string goes to the native update call unchanged, and this method does not check
        /// it first.
        /// </summary>
        public bool UpdateFirmware(string filePath)
        {
            return DdkWrapper.NativeMethods.OssTouchFirmwareUpdate(filePath);
        }

        /// <summary>
        /// The All variants act on every hard key in one call, while the single-key variants take
        /// an id.
        /// </summary>
        public bool EnableHardKeys()
        {
            return DdkWrapper.NativeMethods.OssTouchHardkeyEnableAll();
        }

        public bool EnableHardKey(int id)
        {
            // The id is passed straight through with no range check here, so which ids are valid
            // depends on the native side.
            return DdkWrapper.NativeMethods.OssTouchHardkeyEnable(id);
        }

        public bool DisableHardKeys()
        {
            return DdkWrapper.NativeMethods.OssTouchHardkeyDisableAll();
        }

        public bool DisableHardKey(int id)
        {
            return DdkWrapper.NativeMethods.OssTouchHardkeyDisable(id);
        }
    }
}

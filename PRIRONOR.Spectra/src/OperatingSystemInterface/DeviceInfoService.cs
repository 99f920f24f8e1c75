/*
 * Reads the device's version numbers and platform name through native calls and keeps each value
 * in its own field after the first successful read, so later reads make no native call. Every
 * version getter follows the same path: call the native function with out parts, hand a failure to
 * ExceptionTranslator from the last Win32 error, then build a Version and cache it. A failed read
 * caches nothing, so the next access tries again. PlatformName instead sizes its buffer with two
 * calls.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

#pragma warning disable 1591
    internal class DeviceInfoService : IDeviceInfoService
    {
        /// <summary>
        /// A null field means the value has not been read yet. Each getter fills its own field once
        /// and never clears it.
        /// </summary>
        private Version _romVersion;
        private Version _osimageVersion;
        private Version _xldrVersion;
        private Version _ebootVersion;
        private Version _bspVersion;
        private Version _operatingSystemVersion;
        private string _platformName;

        public Version RomVersion
        {
            get
            {
                if (this._romVersion == null)
                {
                    int major, minor, revision, build;
                    bool success = DdkWrapper.NativeMethods.OssInfoGetRomVersion(out major, out minor, out revision, out build);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    // System.Version throws ArgumentOutOfRangeException if any part is negative,
                    // so a negative native value fails here instead of being cached.
                    this._romVersion = new Version(major, minor, revision, build);
                }

                return this._romVersion;
            }
        }

        public Version OSImageVersion
        {
            get
            {
                if (this._osimageVersion == null)
                {
                    int major, minor, revision, build;
                    bool success = DdkWrapper.NativeMethods.OssInfoGetOSImageVersion(out major, out minor, out revision, out build);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    this._osimageVersion = new Version(major, minor, revision, build);
                }

                return this._osimageVersion;
            }
        }

        public Version XldrVersion
        {
            get
            {
                if (this._xldrVersion == null)
                {
                    int major, minor, revision, build;
                    bool success = DdkWrapper.NativeMethods.OssInfoGetXldrVersion(out major, out minor, out revision, out build);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    this._xldrVersion = new Version(major, minor, revision, build);
                }

                return this._xldrVersion;
            }
        }

        public Version EBootVersion
        {
            get
            {
                if (this._ebootVersion == null)
                {
                    int major, minor, revision, build;
                    bool success = DdkWrapper.NativeMethods.OssInfoGetEBootVersion(out major, out minor, out revision, out build);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    this._ebootVersion = new Version(major, minor, revision, build);
                }

                return this._ebootVersion;
            }
        }

        public Version BoardSupportPackageVersion
        {
            get
            {
                if (this._bspVersion == null)
                {
                    int major, minor, revision, build;
                    bool success = DdkWrapper.NativeMethods.OssInfoGetBspVersion(out major, out minor, out revision, out build);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    this._bspVersion = new Version(major, minor, revision, build);
                }

                return this._bspVersion;
            }
        }

        public Version OperatingSystemVersion
        {
            get
            {
                if (this._operatingSystemVersion == null)
                {
                    // The operating system version has only three parts, so this Version leaves
                    // its fourth component undefined (-1).
                    int major, minor, revision;
                    bool success = DdkWrapper.NativeMethods.OssInfoGetOSVersion(out major, out minor, out revision);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    this._operatingSystemVersion = new Version(major, minor, revision);
                }

                return this._operatingSystemVersion;
            }
        }

        public string PlatformName
        {
            get
            {
                if (this._platformName == null)
                {
                    // The first call passes an empty builder and a capacity of zero to learn the
                    // needed size. On an insufficient-buffer error, the builder is grown to the
                    // capacity that call reported and the call is repeated.
                    StringBuilder builder = new StringBuilder();
                    int capacity = 0;

                    bool success = DdkWrapper.NativeMethods.OssInfoGetPlatformName(builder, ref capacity);
                    // Any other failure, and any failure of the second call, falls through to the
                    // error translation below.
                    if (!success && Marshal.GetLastWin32Error() == DdkWrapper.NativeErrorCode.InsufficientBuffer)
                    {
                        builder.EnsureCapacity(capacity);
                        success = DdkWrapper.NativeMethods.OssInfoGetPlatformName(builder, ref capacity);
                    }

                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    // Only the text the native call wrote is kept. An empty name is cached as an
                    // empty string, so it is not requested again.
                    this._platformName = builder.ToString();
                }
                return this._platformName;
            }
        }
    }
}

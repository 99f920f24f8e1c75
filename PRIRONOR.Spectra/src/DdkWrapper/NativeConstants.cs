/*
 * Holds the values the native interop code shares: wait results, extra detail bytes, NDIS
 * user-mode I/O control codes and the invalid handle marker.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIRONOR.Spectra.DdkWrapper
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Reviewed. Suppression is OK here.")]
    internal static class NativeConstants
    {
        public const string DriverDllName = "Dll";

        public const int WAIT_OBJECT_0 = 0;
        public const int WAIT_TIMEOUT = 258;
        /// <summary>
        /// Signed form of the 0xFFFFFFFF wait result, so it compares directly with an int return.
        /// </summary>
        public const int WAIT_FAILED = -1;

        public const int DEVDETAIL_EXTRA_BYTES = 200;

        public const string NDISUIO_DEVICE_NAME = "UIO1:";
        public const uint IOCTL_NDISUIO_QUERY_OID_VALUE = 0x120804;
        public const uint IOCTL_NDISUIO_QUERY_BINDING = 0x12080C;
        public const uint IOCTL_NDISUIO_REQUEST_NOTIFICATION = 0x12081C;
        public const uint IOCTL_NDISUIO_CANCEL_NOTIFICATION = 0x120820;
        public const uint OID_GEN_MEDIA_CONNECT_STATUS = 0x10114;

        /// <summary>
        /// Static readonly rather than const because an IntPtr cannot be a constant.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
    }
}

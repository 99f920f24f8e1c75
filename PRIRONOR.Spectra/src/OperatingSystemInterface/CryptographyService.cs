using System;
using PRIRONOR.Spectra.DdkWrapper;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Implements the <see cref="ICryptographyService"/> interface.
    /// </summary>
    internal class CryptographyService : ICryptographyService
    {
        /// <summary>
        /// Opens an exclusive service session.
        /// </summary>
        /// <returns>The session handle.  It can be <c>null</c> or be invalid.</returns>
        public ICryptographySession OpenSession()
        {
            IntPtr sessionHandle = NativeMethods.OssCryptOpenSession();

            // Only InvalidHandleValue maps to null. Any other value, IntPtr.Zero included, is
            // wrapped in a session.
            if (sessionHandle.Equals(NativeConstants.INVALID_HANDLE_VALUE))
                return null;
            
            return new CryptographySession(sessionHandle);
        }
        
        /// <summary>
        /// Analyzes the security status of the device.
        /// </summary>
        public SecurityStatus AnalyzeSecurityStatus()
        {
            int status;
            bool result = NativeMethods.OssCryptAnalyzeSecurityStatus(out status);

            // A failed native call is reported as Corrupt, the same as status 2.
            if (!result)
                return SecurityStatus.Corrupt;

            switch (status)
            {
                case 0:
                    return SecurityStatus.Disabled;
                case 1:
                    return SecurityStatus.Enabled;
                case 2:
                    return SecurityStatus.Corrupt;
                // Unknown status codes are also treated as Corrupt rather than as Enabled or
                // Disabled.
                default:
                    return SecurityStatus.Corrupt;
            }
        }
        
        /// <summary>
        /// Verifies the format of key container.
        /// </summary>
        /// <param name="keyFilePath">The key container file path.</param>
        /// <param name="expectedKeyType">The expected key type.</param>
        /// <returns><c>true</c> if key files are valid and match the specified type, or <c>false</c> otherwise.</returns>
        public bool VerifyKeyContainer(string keyFilePath, KeyType expectedKeyType)
        {
            int formatStatus;
            // A KeyType not handled by the switch keeps 0 and is checked as RsaPublicV1.
            int nativeKeyType = 0;

            switch (expectedKeyType)
            {
                case KeyType.RsaPublicV1:
                    nativeKeyType = 0;
                    break;

                case KeyType.RsaPrivateV1:
                    nativeKeyType = 1;
                    break;
            }

            bool result = NativeMethods.OssCryptVerifyKeyContainer(keyFilePath, nativeKeyType, out formatStatus);

            if (!result)
                return false;

            // The container is valid only when the call succeeds and formatStatus is 0.
            return formatStatus == 0;
        }
    }
}

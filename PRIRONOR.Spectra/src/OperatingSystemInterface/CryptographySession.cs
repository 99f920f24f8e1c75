using System;
using PRIRONOR.Spectra.DdkWrapper;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Implements the <see cref="ICryptographySession"/> interface over a native session handle.
    /// </summary>
    internal class CryptographySession : ICryptographySession
    {
        /// <summary>
        /// A key of this session: the native key handle.
        /// </summary>
        private class Key : IKey
        {
            public Key(IntPtr handle)
            {
                this.Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }

        /// <summary>
        /// The two keys made by <see cref="CreateKeyPair"/>.
        /// </summary>
        private class KeyPair : IKeyPair
        {
            public KeyPair(IKey publicKey, IKey privateKey)
            {
                this.PublicKey = publicKey;
                this.PrivateKey = privateKey;
            }

            public IKey PublicKey { get; private set; }

            public IKey PrivateKey { get; private set; }
        }

        /// <summary>
        /// The native session handle.
        /// </summary>
        private IntPtr _sessionHandle;

        /// <summary>
        /// Initializes an instance of the <see cref="CryptographySession"/> class.
        /// </summary>
        /// <param name="sessionHandle">The native session handle.</param>
        public CryptographySession(IntPtr sessionHandle)
        {
            this._sessionHandle = sessionHandle;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="CryptographySession"/> class.
        /// </summary>
        ~CryptographySession()
        {
            this.Dispose(false);
        }

        public bool AssignDefaultPublicKey()
        {
            return NativeMethods.OssCryptAssignDefaultPublicKey(this._sessionHandle);
        }

        public bool AssignPublicKey(IKey key)
        {
            return NativeMethods.OssCryptAssignPublicKey(this._sessionHandle, HandleOf(key));
        }

        public IKeyPair CreateKeyPair()
        {
            IntPtr publicKey;
            IntPtr privateKey;

            if (!NativeMethods.OssCryptCreateKeyPair(this._sessionHandle, out publicKey, out privateKey))
            {
                return null;
            }

            return new KeyPair(new Key(publicKey), new Key(privateKey));
        }

        public IKey ImportKey(string path)
        {
            IntPtr key = NativeMethods.OssCryptImportKey(this._sessionHandle, path);

            return key == IntPtr.Zero ? null : new Key(key);
        }

        public bool ExportKey(IKey key, string path)
        {
            return NativeMethods.OssCryptExportKey(this._sessionHandle, HandleOf(key), path);
        }

        public bool WriteSignature(IKey key, string dataFilePath, string signatureFilePath)
        {
            return NativeMethods.OssCryptWriteSignature(this._sessionHandle, HandleOf(key), dataFilePath, signatureFilePath);
        }

        public VerifySignatureResult VerifySignature(string filePath)
        {
            int result;

            // A failed call is reported like an invalid signature.
            if (!NativeMethods.OssCryptVerifySignature(this._sessionHandle, filePath, out result))
            {
                return VerifySignatureResult.FailedInvalid;
            }

            return (VerifySignatureResult)result;
        }

        /// <summary>
        /// Closes the session.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (this._sessionHandle != IntPtr.Zero)
            {
                NativeMethods.OssCryptCloseSession(this._sessionHandle);
                this._sessionHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets the native handle of a key of this session.
        /// </summary>
        private static IntPtr HandleOf(IKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            return ((Key)key).Handle;
        }
    }
}

/*
 * Disposable cryptography session that creates, imports, exports and assigns keys and signs files;
 * VerifySignature returns an enum rather than a bool, so an invalid signature and a missing one
 * can be told apart.
 */
using System;


namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface ICryptographySession : IDisposable {

        #region Methods (7) 

        bool AssignDefaultPublicKey();

        bool AssignPublicKey(IKey key);

        IKeyPair CreateKeyPair();

        IKey ImportKey(string path);

        bool ExportKey(IKey key, string path);

        bool WriteSignature(IKey key, string dataFilePath, string signatureFilePath);

        VerifySignatureResult VerifySignature(string filePath);

        #endregion Methods 

    }
}

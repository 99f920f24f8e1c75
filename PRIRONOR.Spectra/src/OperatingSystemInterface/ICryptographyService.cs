/*
 * Cryptography entry point: it opens disposable sessions, reports a SecurityStatus and checks a
 * key file against a KeyType.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface ICryptographyService {

        #region Methods (3) 

        ICryptographySession OpenSession();

        SecurityStatus AnalyzeSecurityStatus();

        bool VerifyKeyContainer(string keyFilePath, KeyType expectedKeyType);

        #endregion Methods 

    }
}

/*
 * Tells RSA public keys from private ones; VerifyKeyContainer checks a key against it.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public enum KeyType {

        RsaPublicV1 = 0,

        RsaPrivateV1
    }
}

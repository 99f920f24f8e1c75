/*
 * Outcome of VerifySignature; only Success is 0, so each failure value is nonzero.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {
    public enum VerifySignatureResult {

        Success = 0,

        FailedInvalid,

        FailedMissing
    }
}

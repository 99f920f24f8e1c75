/*
 * Result of AnalyzeSecurityStatus, where Disabled is 0, followed by Enabled and Corrupt.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {
    public enum SecurityStatus {

        Disabled = 0,

        Enabled,

        Corrupt
    }
}

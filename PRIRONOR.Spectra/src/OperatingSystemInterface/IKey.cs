namespace PRIRONOR.Spectra.OperatingSystemInterface {

    /// <summary>
    /// A key handed out by an <see cref="ICryptographySession"/>; only the session that made it
    /// can use it.
    /// </summary>
    public interface IKey {
    }
}

namespace PRIRONOR.Spectra.OperatingSystemInterface {

  /// <summary>
  /// Reboot here duplicates the two Reboot overloads on the installer service. The delay is
  /// documented in milliseconds, so 5000 waits five seconds.
  /// </summary>
  public interface IPowerControlService {

    // ----------> Power Configurations <----------

    /// <summary>
    /// Get or set the Enabled state of the built-in audio device on the platform. 
    /// </summary>
    bool AudioEnabled { get; set; }


    // ----------> Methods <----------

    /// <summary>
    /// Forces a 0 second delay reboot of the device.
    /// </summary>
    void Reboot();

    /// <summary>
    /// Forces a timed delay reboot of the device.
    /// </summary>
    /// <param name="rebootDelay">Reboot delay measured in milleseconds</param>
    void Reboot(int rebootDelay);
  }
}

namespace PRIRONOR.Spectra.OperatingSystemInterface {

  /// <summary>
  /// Target, Speed, Resolution, Min and Max repeat the IGpioControl members of the same names, with
  /// Brightness in place of Value. Unlike a pin, the backlight has no reset, direction or
  /// input-event members.
  /// </summary>
  public interface IBacklightControlService {

    // ----------> Backlight Configuration <----------

    /// <summary>
    /// Get or set the Backlight Enabled state.
    /// 
    /// If misc_backlight_control service is active then this will attempt to do the following:
    ///   Set/Get from registry value: HKLM:\ControlPanel\Backlight - BacklightOn DWORD 1 Disable / 2 Enable
    /// 
    /// If misc_backlight_control is not available then service startup returns error code.
    /// </summary>
    bool Enabled { get; set; }


    // ----------> Brightness Control <----------

    /// <summary>
    /// Get the status on whether or not Brightness is Supported
    /// </summary>
    bool BrightnessSupported { get; }

    /// <summary>
    /// Get or set the Brightness
    /// </summary>
    int Brightness { get; set; }

    /// <summary>
    /// Get the Target
    /// </summary>
    int Target { get; }

    /// <summary>
    /// Get or set the Speed
    /// </summary>
    int Speed { get; set; }

    /// <summary>
    /// Get or set the Resolution
    /// </summary>
    int Resolution { get; set; }

    /// <summary>
    /// Get the Min
    /// </summary>
    int Min { get; }

    /// <summary>
    /// Get the Max
    /// </summary>
    int Max { get; }
  }
}

namespace PRIRONOR.Spectra.OperatingSystemInterface {

  /// <summary>
  /// Shared by pins obtained by id and by IDynamicGpioControl, so the members here cannot assume
  /// the device stays connected.
  /// </summary>
  public interface IGpioControl {
    // ----------> Properties <----------

    /// <summary>
    /// Get the value for the GpioType on the device.
    /// </summary>
    GpioType Type { get; }

    /// <summary>
    /// Get or set the value for the pin on the device.
    /// </summary>
    int Value { get; set; }

    /// <summary>
    /// Get the value for the nominal on the device.
    /// </summary>
    int Target { get; }

    /// <summary>
    /// Get or set the value for the speed of the pin on the device.
    /// </summary>
    int Speed { get; set; }

    /// <summary>
    /// Get or set the value for the resolution of the pin on the device.
    /// </summary>
    int Resolution { get; set; }

    /// <summary>
    /// Get the minimum value for the pin on the device.
    /// </summary>
    int Min { get; }

    /// <summary>
    /// Get the maximum value for the pin on the device.
    /// </summary>
    int Max { get; }

    /// <summary>
    /// Get or set the value for reset time. (only supported if GpioType is Output)
    /// </summary>
    int ResetTime { get; set; }

    /// <summary>
    /// Get or set the value for the input mask when receiving an InputEvent
    /// </summary>
    InputEvent InputMask { get; set; }

    // ----------> Methods <----------
    void Reset();

    /// <summary>
    /// Switching direction changes which members apply: ResetTime is documented for Output only.
    /// </summary>
    void ToOutput();

    void ToInput();

    /// <summary>
    /// Set InputMask first. With InputMask None, InputEvent documents input as not active, so there
    /// is no edge to wait for.
    /// </summary>
    InputEvent WaitInputEvent();
  }
}

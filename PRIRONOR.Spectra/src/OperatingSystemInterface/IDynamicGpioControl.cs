namespace PRIRONOR.Spectra.OperatingSystemInterface {
  /// <summary>
  /// Returned only by the RequestGpioControl overload that takes a device name, and the only type
  /// ReleaseGpioControl accepts.
  /// </summary>
  public interface IDynamicGpioControl : IGpioControl {

    // ----------> Properties <----------

    /// <summary>
    /// Get the Connected field.
    /// </summary>
    bool Connected { get; }
  }
}

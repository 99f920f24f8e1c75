namespace PRIRONOR.Spectra.OperatingSystemInterface {
  /// <summary>
  /// Values are bit-like, 0x00 and 0x01, but the enum has no Flags attribute.
  /// </summary>
  public enum FactoryReset {
    None = 0x00,
    Registry = 0x01
  }
}

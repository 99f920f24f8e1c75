namespace PRIRONOR.Spectra.OperatingSystemInterface {
  /// <summary>
  /// Values are bit-like, 0x00, 0x01 and 0x02, but the enum has no Flags attribute.
  /// </summary>
  public enum FactoryReset {
    None = 0x00,
    Registry = 0x01,
    RestoreWithOptionalComponents = 0x02
  }
}

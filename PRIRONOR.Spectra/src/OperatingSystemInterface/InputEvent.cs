namespace PRIRONOR.Spectra.OperatingSystemInterface {

  /// <summary>
  /// BothEdges is 3, equal to RisingEdge | FallingEdge, but the enum is not marked Flags.
  /// </summary>
  public enum InputEvent {
    None = 0,       // 0 - None, special state to tell input not active
    RisingEdge,     // 1 - Rising Edge Input Event
    FallingEdge,    // 2 - Falling Edge Input Event
    BothEdges,       // 3 - Both Rising and Falling Edge Input Event
  }
}

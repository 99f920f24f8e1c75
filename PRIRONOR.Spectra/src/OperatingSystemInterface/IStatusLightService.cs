using System.Drawing;

namespace PRIRONOR.Spectra.OperatingSystemInterface {

  /// <summary>
  /// Color is a System.Drawing.Color, so this contract depends on System.Drawing. Check
  /// ColorsSupported before setting Color and BrightnessSupported before setting Brightness.
  /// </summary>
  public interface IStatusLightService {

    // ----------> Brightness Control <----------

    /// <summary>
    /// Get the status on whether or not Brightness is Supported
    /// </summary>
    bool BrightnessSupported { get; }

    /// <summary>
    /// Get the status on whether or not Colors are supported
    /// </summary>
    bool ColorsSupported { get; }

    /// <summary>
    /// Get or set the Brightness
    /// </summary>
    int Brightness { get; set; }

    /// <summary>
    /// Get or set the Color
    /// </summary>
    Color Color { get; set; }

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

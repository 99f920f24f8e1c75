/*
 * Kinds of GPIO pin; None is 0, and the rest count up from 1.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {

  public enum GpioType {
    None = 0,
    Input,
    Output,
    InOut,
    OutIn,
    Reset,
    Pwm
  }
}

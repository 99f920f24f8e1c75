/*
 * Bit flags for network adapter notifications, which can be ORed together.
 */
using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface {
  [Flags]
  public enum NetworkNotificationTypes : int {
    None = 0x00,
    ResetStart = 0x01,
    ResetEnd = 0x02,
    MediaConnect = 0x04,
    MediaDisconnect = 0x08,
    Bind = 0x10,
    Unbind = 0x20,
    AdapterArrival = 0x40,
    AdapterRemoval = 0x80,
    PowerUp = 0x200,
    PowerDown = 0x400,        
    /// <summary>
    /// 0x6ff is every listed flag ORed together: 0xff for the first eight, plus 0x200 and 0x400; no
    /// member uses 0x100.
    /// </summary>
    All = 0x6ff
  }
}

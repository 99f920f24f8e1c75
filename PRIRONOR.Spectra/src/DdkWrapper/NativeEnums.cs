/*
 * Named numeric values that the DdkWrapper layer passes to native calls: share modes, access
 * rights, creation dispositions, file attributes and a network media state.
 */
using System;

namespace PRIRONOR.Spectra.DdkWrapper {
  internal static class NativeEnums {

    [Flags]
    public enum ShareMode : int {
      None = 0x0,
      Read = 0x00000001,
      Write = 0x00000002
    }

    [Flags]
    public enum FileAccess : uint {
        Read = 0x80000000,
        Write = 0x40000000,
        Execute = 0x20000000,
        All = 0x10000000
    }

    /// <summary>
    /// This enum has no Flags attribute, so its values are picked one at a time rather than
    /// combined.
    /// </summary>
    public enum CreateDisposition : int {
        CreateNew = 1,
        CreateAlways = 2,
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5
    }

    [Flags]
    public enum FlagsAndAttribute : int {
        AttributeReadOnly = 0x00000001,
        AttributeHidden = 0x00000002,
        AttributeSystem = 0x00000004,
        AttributeArchive = 0x00000020,
        AttributeNormal = 0x00000080,
        FlagOverlapped = 0x40000000
    }

    /// <summary>
    /// Connected is 0, so a default NDIS_MEDIA_STATE reads as Connected.
    /// </summary>
    public enum NDIS_MEDIA_STATE {
      Connected = 0,
      Disconnected = 1
    }
  }
}

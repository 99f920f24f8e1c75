namespace PRIRONOR.Spectra.DdkWrapper
{
    using PRIRONOR.Spectra.Communication.Can;
    using PRIRONOR.Spectra.OperatingSystemInterface;

#pragma warning disable 1591
    /// <summary>
    /// WAVERR values start at 32. The explicit value creates a gap after MMSYSERR_NODRIVERCB, which
    /// is 20.
    /// </summary>
    internal enum MMRESULT : uint
    {
        /// <summary>
        /// Each later MMSYSERR member is one more than the one before it. Inserting or moving a
        /// member shifts every code after it, and they would then no longer match the native
        /// values.
        /// </summary>
        MMSYSERR_NOERROR = 0,                       /* no error */
        MMSYSERR_ERROR,                         /* unspecified error */
        MMSYSERR_BADDEVICEID,                   /* device ID out of range */
        MMSYSERR_NOTENABLED,                    /* driver failed enable */
        MMSYSERR_ALLOCATED,                     /* device already allocated */
        MMSYSERR_INVALHANDLE,                   /* device handle is invalid */
        MMSYSERR_NODRIVER,                      /* no device driver present */
        MMSYSERR_NOMEM,                         /* memory allocation error */
        MMSYSERR_NOTSUPPORTED,                  /* function isn't supported */
        MMSYSERR_BADERRNUM,                     /* error value out of range */
        MMSYSERR_INVALFLAG,                     /* invalid flag passed */
        MMSYSERR_INVALPARAM,                    /* invalid parameter passed */
        MMSYSERR_HANDLEBUSY,                    /* handle being used simultaneously on another thread */
        MMSYSERR_INVALIDALIAS,                  /* specified alias not found */
        MMSYSERR_BADDB,                         /* bad registry database */
        MMSYSERR_KEYNOTFOUND,                   /* registry key not found */
        MMSYSERR_READERROR,                     /* registry read error */
        MMSYSERR_WRITEERROR,                    /* registry write error */
        MMSYSERR_DELETEERROR,                   /* registry delete error */
        MMSYSERR_VALNOTFOUND,                   /* registry value not found */
        MMSYSERR_NODRIVERCB,                    /* driver does not call DriverCallback */
        /// <summary>
        /// The explicit value keeps the WAVERR codes fixed whatever the MMSYSERR count, so
        /// STILLPLAYING is 33 and UNPREPARED is 34.
        /// </summary>
        WAVERR_BADFORMAT = 32,                  /* unsupported wave format */
        WAVERR_STILLPLAYING,                    /* still something playing */
        WAVERR_UNPREPARED,                      /* header not prepared */
    }
}

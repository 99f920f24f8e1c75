/*
 * Hands out an ILogTarget keyed by the Type passed to GetLogger.
 */
using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface ILogTargetFactory {
        #region Methods (1) 

        ILogTarget GetLogger(Type type);

        #endregion Methods 
    }
}

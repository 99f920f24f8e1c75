/*
 * Logging sink with error and info levels, where the second Error overload also carries an
 * exception.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface ILogTarget {
        #region Methods (3) 

        /// <summary>
        /// The CA1716 suppression keeps the name Error even though it matches a keyword in some
        /// .NET languages.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void Error(string message);

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void Error(string message, Exception exception);

        void Info(string message);

        #endregion Methods 
  }
}

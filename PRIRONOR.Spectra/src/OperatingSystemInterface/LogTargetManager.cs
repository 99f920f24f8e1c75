namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System;

    /// <summary>
    /// Accesses the logger instances.
    /// </summary>
    public static class LogTargetManager
    {
        /// <summary>
        /// Gets or sets the log target factory.
        /// </summary>
        public static ILogTargetFactory Factory
        {
            get
            {
                return _factory;
            }
            set
            {
                // The setter rejects null, so Factory, and therefore GetLogger, never sees a null
                // factory.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _factory = value;
            }
        }
        /// <summary>
        /// Until a factory is assigned, loggers come from the trace-based factory.
        /// </summary>
        private static ILogTargetFactory _factory = new TraceLogTargetFactory();


        /// <summary>
        /// Gets a logger instance.
        /// </summary>
        /// <param name="type">The type which would be passed into the log target. Normally it is typeof(current class).</param>
        /// <returns>The log target.</returns>
        public static ILogTarget GetLogger(Type type)
        {
            // Each call is delegated to the current factory, so a replacement affects only loggers
            // created after the swap.
            return _factory.GetLogger(type);
        }
    }


    /// <summary>
    /// The trace log target factory internal class.
    /// </summary>
    internal class TraceLogTargetFactory : ILogTargetFactory
    {
        /// <summary>
        /// Gets a log target.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The log target.</returns>
		public ILogTarget GetLogger(Type type)
		{
		    // A null type throws NullReferenceException here. The logger is named by the full type
		    // name, e.g. "A.B.C" for class C in namespace A.B.
		    return new TraceLogTarget(type.FullName);
		}
    }
}

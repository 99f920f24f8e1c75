/*
 * Holds the process-wide service locator. It starts with the built-in one and can be replaced
 * through SetLocatorProvider.
 */
using System;
using PRIRONOR.Spectra.BaseFramework;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    public static class OperatingSystemServicesLocator
    {
        private static IServiceLocator _current = new BuiltInOperatingSystemServicesLocator();

        public static IServiceLocator Current
        {
            get { return _current; }
        }

        public static void SetLocatorProvider(IServiceLocator instance)
        {
            // Null is rejected, so Current never returns null.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            _current = instance;
        }
    }
}

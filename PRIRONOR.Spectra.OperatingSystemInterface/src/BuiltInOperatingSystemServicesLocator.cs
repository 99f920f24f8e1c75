/*
 * Keeps one ready-made implementation for each operating-system service interface, keyed by the
 * interface type, and hands it out on request. OperatingSystemServicesLocator uses this as its
 * default locator. Every service is built when the locator is constructed, so each lookup returns
 * the same shared instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRONOR.Spectra.BaseFramework;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    #region BuiltInOperatingSystemServicesLocator

    internal class BuiltInOperatingSystemServicesLocator : IServiceLocator
    {
        /// <summary>
        /// Maps an interface type to its single implementation. It is filled only in the
        /// constructor, so lookups afterwards only read it.
        /// </summary>
        private readonly Dictionary<Type, object> _serviceRegistry;

        public BuiltInOperatingSystemServicesLocator()
        {
            // Initialize the default service list
            _serviceRegistry = new Dictionary<Type, object>
            {
                {typeof(ISplashScreenService), ServiceFactory.CreateSplashScreenService()},
                {typeof(IDeviceInfoService), ServiceFactory.CreateDeviceInfoService()},
                {typeof (IOperatingSystemImageInstallerService), ServiceFactory.CreateOperatingSystemImageInstallerService()},
                {typeof(IRegistryManipulationService), new RegistryManipulationService()},
                {typeof(IGpioControlService), ServiceFactory.CreateGpioControlService()},
                {typeof(IBacklightControlService), ServiceFactory.CreateBacklightControlService()},
                {typeof(ICryptographyService), ServiceFactory.CreateCryptographyService()},
                {typeof(IDeviceNotificationService), ServiceFactory.CreateDeviceNotificationService()},
                {typeof(IStatusLightService), ServiceFactory.CreatesStatusLightService()},
                {typeof(IOptionalComponentsInstallerService), new OptionalComponentsInstallerService()},
                {typeof(ITouchControlService), ServiceFactory.CreateTouchControlService()},
                {typeof(IPowerControlService), ServiceFactory.CreatePowerControlService()},
                {typeof(IUsbFunctionService), ServiceFactory.CreateUsbFunctionService()}
            };
        }

        /// <summary>
        /// Returns null rather than throwing when the type has no entry.
        /// </summary>
        public object GetInstance(Type serviceType)
        {
            // The assert runs only in debug builds. In other builds a null key reaches
            // Dictionary.TryGetValue, which throws ArgumentNullException.
            Debug.Assert(serviceType != null, "serviceType != null");

            object result;
            _serviceRegistry.TryGetValue(serviceType, out result);
            return result;
        }

        public T GetInstance<T>() where T : class
        {
            object result = GetInstance(typeof(T));
            // The as cast gives null both for an unregistered type and for an instance that does
            // not implement T.
            return result as T;
        }
    }

    #endregion
}

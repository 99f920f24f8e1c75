using System;

namespace PRIRONOR.Spectra.BaseFramework
{
    /// <summary>
    /// Hands out the service registered for a type.
    /// </summary>
    public interface IServiceLocator
    {
        /// <summary>
        /// Gets the service registered for <paramref name="serviceType"/>, or <c>null</c>.
        /// </summary>
        object GetInstance(Type serviceType);

        /// <summary>
        /// Gets the service registered for <typeparamref name="T"/>, or <c>null</c>.
        /// </summary>
        T GetInstance<T>() where T : class;
    }
}

/*
 * Read-only device information: each ROM, image, loader, board support and operating system
 * version is a System.Version, and the platform name is a string.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface IDeviceInfoService {

        #region Properties (7) 

        System.Version RomVersion { get; }

        System.Version OSImageVersion { get; }

        System.Version XldrVersion { get; }

        System.Version EBootVersion { get; }

        System.Version BoardSupportPackageVersion { get; }

        System.Version OperatingSystemVersion { get; }

        string PlatformName { get; }

        #endregion Properties 

    }
}

using PRIRONOR.Spectra.DdkWrapper;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Backlight control service.
    /// </summary>
    internal class BacklightControlService : IBacklightControlService
    {
        /// <summary>
        /// Gets or sets a value indicating whether the backlight is enabled or disabled.
        /// </summary>
        public bool Enabled
        {
            get 
            {
                bool enabled;
                // The native result is not inspected, so the getter returns whatever value the
                // call left in enabled.
                NativeMethods.OssBacklightEnabled(out enabled);
                return enabled;
            }
            set 
            {
                if (value) 
                    NativeMethods.OssBacklightEnable();
                else 
                    NativeMethods.OssBacklightDisable();
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the hardware supports programmatic control of backlight brightness.
        /// </summary>
        public bool BrightnessSupported
        {
            get 
            {
                bool enabled;
                bool support;
                int min;
                int max;

                // This info call fills four values, and only the support flag is used here.
                NativeMethods.OssBacklightInfo(out enabled, out support, out min, out max);
                return support;
            }
        }
        
        /// <summary>
        /// Gets or sets the current brightness level.
        /// </summary>
        public int Brightness
        {
            get 
            {
                int brightness;
                NativeMethods.OssBacklightBrightnessGet(out brightness);
                return brightness;
            }
            set 
            {
                NativeMethods.OssBacklightBrightnessSet(value);
            }
        }
        
        /// <summary>
        /// Gets the current target brightness level.
        /// </summary>
        public int Target
        {
            get 
            {
                int target;
                NativeMethods.OssBacklightBrightnessTarget(out target);
                return target;
            }
        }
        
        /// <summary>
        /// Gets or sets the speed of the backlight in percent per second.
        /// </summary>
        public int Speed
        {
            get 
            {
                int speed;
                int resolution;
                NativeMethods.OssBacklightConfigGet(out speed, out resolution);
                return speed;
            }
            set 
            {
                int speed;
                int resolution;
                // The current config is read first so the stored resolution is written back
                // unchanged. Two concurrent setters can still overwrite each other's value.
                NativeMethods.OssBacklightConfigGet(out speed, out resolution);
                speed = value;
                NativeMethods.OssBacklightConfigSet(speed, resolution);

            }
        }
        
        /// <summary>
        /// Gets or sets the conversion factor between percent and backlight units.
        /// </summary>
        public int Resolution
        {
            get
            {
                int speed;
                int resolution;
                NativeMethods.OssBacklightConfigGet(out speed, out resolution);
                return resolution;
            }
            set 
            {
                int speed;
                int resolution;
                // This is the mirror of the Speed setter: speed is preserved and only resolution
                // is replaced.
                NativeMethods.OssBacklightConfigGet(out speed, out resolution);
                resolution = value;
                NativeMethods.OssBacklightConfigSet(speed, resolution);
            }
        }
        
        /// <summary>
        /// Gets the base of a range representing valid brightness levels.
        /// </summary>
        public int Min
        {
            get
            {

                bool enabled;
                bool support;
                int min;
                int max;

                NativeMethods.OssBacklightInfo(out enabled, out support, out min, out max);
                return min;
            }
        }
        
        /// <summary>
        /// Gets the top of a range representing valid brightness levels.
        /// </summary>
        public int Max
        {
            get
            {
                bool enabled;
                bool support;
                int min;
                int max;

                NativeMethods.OssBacklightInfo(out enabled, out support, out min, out max);
                return max;
            }
        }
    }
}
